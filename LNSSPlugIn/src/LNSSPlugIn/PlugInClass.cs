/*
 * Implements a reporting-console plug-in that gives the host its icon, its control, and
 * context-menu and toolbar actions, choosing the favourite or normal menu by the prefix of
 * m_strItemId. Menu actions lead to handlers that run reports after licence and database checks,
 * change the favourite flag in the config or data XML, or open custom and scheduled-report
 * wizards. Scheduled-report and delete work runs on a foreground thread that first waits for a
 * named system mutex behind a modal progress dialog, then prepares data and marshals the wizard
 * onto ctrl's thread through Invoke and the private events. GetInstantParamList builds where, sort
 * and compare strings that GetSqlString substitutes into placeholder tokens of queries read from
 * XML. Handlers share instance fields such as wizData, dlgRes, havingMutex, mut and ctrl, and each
 * new operation overwrites them.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using CommInterface;
using AppPlugin;
using GfiLogging;

using reporterCRMI;
using System.Reflection;
using ADODB;
using Reporter.CustomReports;

namespace LNSSPlugIn
{
    /// <summary>
    /// Plug-in entry class. The explicit IPlugin members forward to the AppPlugIn base (OnRequest,
    /// GetPluginControl) and to the menu builders below. The overrides supply SQL text, run
    /// parameters and schedule-editing hooks that the host calls when a report runs or a schedule
    /// is edited.
    /// </summary>
    public class PlugInClass : AppPlugIn, IPlugin
    {
       #region added functions for GetSqlString

       /// <summary>
       /// Parameterless signature for the wizard launchers. The worker threads pass events of this
       /// type to Control.Invoke, so each launcher runs on the thread that owns ctrl rather than on
       /// the worker.
       /// </summary>
       private delegate void myWizardDelegate();
       /// <summary>
       /// Schedule id stored by EditScheduledDefaultReportSettings. It is read later on the worker
       /// thread and by PassDataToWizard when edit data is rebuilt, so it must be set before the
       /// worker starts.
       /// </summary>
       private string tempScheduleID = "";
       /// <summary>
       /// True only while the worker or delete thread owns the named mutex. Every release point
       /// checks it and then clears it, so the several release paths in one thread release the
       /// mutex at most once.
       /// </summary>
       private bool havingMutex = false;
       /// <summary>
       /// Static, so the evaluation message in PluginControl is shown at most once per process,
       /// however many instances or control requests there are.
       /// </summary>
       private static bool loaded = false;
       /// <summary>
       /// One hook object shared by every instance. PluginControl refills its texts and licence key
       /// and reinstalls it on each call, and the finalizer uninstalls it.
       /// </summary>
       private static ValidationCBTHook vHook = new ValidationCBTHook();

       /// <summary>
       /// Name of the embedded icon resource. GetIcon sets it just before the Icon getter reads it;
       /// an empty value makes the getter return null.
       /// </summary>
       private string m_strImageIndex;
       private PluginImages m_pluginImages;
       private Reporter.CustomReports.WizardData wizData;
       private reporterCRMI.Filter filterSpecial;
       /// <summary>
       /// Modal progress dialog shown on the UI thread while a worker thread waits for the mutex.
       /// The worker drives it through IProgressCallback and closes it, which is what lets
       /// ShowDialog return.
       /// </summary>
       private ProgressDialog.LoadReportDialog m_LoadReportDialog;
       /// <summary>
       /// Selects the branch taken in WorkerThread. Each entry method sets it before starting the
       /// thread; any other value reaches the default branch, which only logs.
       /// </summary>
       private string WizardType = "";

       /// <summary>
       /// Native licence check. It takes the database connection string and the licence key and
       /// returns a status; EventOnAction_RunReport handles 0, -1 and -2. The two out values are
       /// the IP counts allowed by the licence and found in the database, returned as pointer-sized
       /// integers and read with ToInt32.
       /// </summary>
       [DllImport("nsslc.dll", CallingConvention = CallingConvention.StdCall)]
       private static extern int ProcessData([MarshalAs(UnmanagedType.LPWStr)] string strConnectionString, [MarshalAs(UnmanagedType.LPWStr)] string strLicenseKey, out IntPtr pIPsAllowedByLicense, out IntPtr pIPsInDB);
       private static int LicenseThreadId = 0;

       /// <summary>
       /// Each operation that starts a worker thread creates a new instance. createMutex, waitMutex
       /// and releaseMutex are called only from that worker.
       /// </summary>
       private MutexClass mut; /* For handling synchronization */
    
       /// <summary>
       /// The XML documents and cursors below are kept from the last menu or wizard handler. Each
       /// handler replaces them rather than reusing them, so their contents describe only the most
       /// recent item.
       /// </summary>
       private reporterCRMI.Framework crmiFramework_config;

       private reporterCRMI.Framework crmiFramework_filter;
       private reporterCRMI.Framework crmiFramework_query;
       private FilterFramework filterFramework;
       private FilterQuery filterQuery;
       private FxTool curTool;
       /// <summary>
       /// Busy flag for the wait loops in GetInstantParamList. It is set before a special-wizard
       /// thread starts, and openSpecialWizard clears it on every exit path; until then the loop
       /// keeps pumping messages.
       /// </summary>
       private bool SpecialWizardOpened = false;
       /// <summary>
       /// Result of the last wizard shown. WorkerThread, MsgThread and GetInstantParamList read it
       /// on different threads. Abort and Ignore mark a wizard that was forced closed rather than
       /// cancelled.
       /// </summary>
       private DialogResult dlgRes;

       /// <summary>
       /// Each event is bound once in the constructor to a single launcher. The worker threads
       /// raise them only through ctrl.Invoke, so the wizard forms are created on ctrl's thread.
       /// </summary>
       private event myWizardDelegate OnDelegateEditScheduledDefaultReports;
       private event myWizardDelegate OnDelegateNewScheduledDefaultReports;
       private event myWizardDelegate OnDelegateNewScheduledCustomReports;
       private event myWizardDelegate OnDelegateWizardForcedToClose;
       private event myWizardDelegate OnDelegateSpecialWizard;
       #endregion

       #region IPlugin members
       Bitmap IPlugin.Icon
       {
           get
           {
               Bitmap icon;
               // Bitmap(Type, string) looks up a manifest resource in the namespace of
               // PlugInClass. For example, an index run.bmp reads the embedded resource
               // LNSSPlugIn.Icons.run.bmp. An empty index gives no icon at all.
               if (m_strImageIndex.Length > 0)
                   icon = new Bitmap(typeof(PlugInClass), "Icons." + m_strImageIndex);
               else 
                   icon = null;
               return icon;
           }
       }  

       UserControl IPlugin.PluginControl
       {
           get 
           {
               // Every request rebuilds the plug-in config, settings and licence from their files.
               // It refreshes the shared hook's texts and key and reinstalls the hook. It may show
               // the evaluation message once, then returns the control built by the base class.
               PluginConfig plugInConfig = new PluginConfig("mainPluginLNSS8Id");
               PluginSettings settings = new PluginSettings(plugInConfig.SettingsDTAFile, plugInConfig.ConnectionStringFile);

               Licensing licensing=new Licensing(plugInConfig.LicensingFile);
               string m_sLicensedKey=licensing.LicenseKey;

               Trace.WriteLine("Finished loading the license key");
               ResStrings strings = new ResStrings (plugInConfig.ModuleStringsFile);
               strings.SetModule("LoadReportEx");

               ResStrings stringsGlobal = new ResStrings (reporterCRMI.Config.ModuleStringsFile);
               stringsGlobal.SetModule("General");
               
               vHook.ValidProductName = m_plugin.ProductName.ToString();
               vHook.ProductSelection = strings.GetString("IDS_ProductSelection");
               vHook.ComboParentCaption = strings.GetString("IDS_RCCaption");
               vHook.ValidParentDlgCaption = vHook.ComboParentCaption;
               vHook.ValidErrorDlgCaption = strings.GetString("IDS_ErrorWndHndle");
               vHook.ErrorText = strings.GetString("IDS_ErrorDB");
               vHook.ValidDlgCaption = stringsGlobal.GetString("IDS_DBSource");
               vHook.DataParam = m_sLicensedKey;
               // The hook is uninstalled before it is installed again, because this getter can run
               // more than once against the same static hook.
               vHook.UnInstallHook();
               vHook.InstallHook();

               // The message appears only when GetDataEx.GetData returns non-zero for the key and
               // it has not yet been shown in this process. loaded is set first, so a failure
               // inside the try is not retried on the next call.
               if(loaded==false && GetDataEx.GetData(licensing.LicenseKey)!=0)
               {
                   try
                   {
                       loaded = true;

                       string m_strCaption = strings.GetString("IDS_LoadRPError");
                       string msg = m_strCaption.Substring(0,m_strCaption.Length);

                       // {0} in the resource text becomes the remaining-day count. For example,
                       // "expires in {0} days" with 12 days left becomes "expires in 12 days".
                       msg = msg.Replace("{0}",GetDataEx.GetRemainingDays(m_sLicensedKey).ToString());
                       // The purchase link is placed by a start and a count read from resources.
                       // Non-numeric text there makes Int32.Parse throw, and the catch below logs
                       // the error, so the control is still returned.
                       EvalMessageBox form = new EvalMessageBox(m_plugin.ProductName.ToString(),
                           msg,
                           strings.GetString("IDS_PurchaseURL"), 
                           Int32.Parse(strings.GetString("IDS_PurchaseURLStart")),
                           Int32.Parse(strings.GetString("IDS_PurchaseURLCount")));

                       form.StartPosition = FormStartPosition.CenterScreen;
                       FindDialog fd = new FindDialog(strings.GetString("IDS_LoadRP"));
                       
                       // FindDialog searches for a window by the IDS_LoadRP caption. The message
                       // box is then shown modal to that window instead of having no owner.
                       FindDialog.WindowWrapper parent = (FindDialog.WindowWrapper) fd.Search();
                       form.ShowDialog(parent);
                   }
                   catch (Exception e)
                   {
                       Trace.WriteLine("ERROR : " + e.Message);
                   } //end catch
               }

               return GetPluginControl(); 
           }
       }

       ActionsCollection IPlugin.ContextMenuActions 
       {
           get 
           { 
               Trace.WriteLine("CONTEXT MENU THREAD :" + AppDomain.GetCurrentThreadId().ToString("X"));
               // Ids that begin with fav are favourite nodes and get the reduced favourite menu.
               // Every other id goes to NormalMenu, which adds items only for the rep and filter
               // prefixes.
               if (m_strItemId.StartsWith("fav") == true)
                   return FavoriteReportsMenu(MenuType.context);
               else
                   return NormalMenu(MenuType.context);
           }
       }

       // toolbar actions
       ActionsCollection IPlugin.ToolbarActions
       {
           get
           {
               // The toolbar uses the same prefix rule as the context menu, so a node's toolbar
               // and its right-click menu always offer matching actions.
               if (m_strItemId.StartsWith("fav") == true) 
                   return FavoriteReportsMenu(MenuType.toolbar);
               else 
                   return NormalMenu(MenuType.toolbar);
           }
       }

       /// <summary>
       /// Plugin initializetion routine
       /// </summary>
       void IPlugin.Initialize ()
       {

       }
 
       /// <summary>
       /// Routine that handles the receipt of messages coming from the host application
       /// </summary>
       /// <param name="iPlugin">The actual plugin</param>
       /// <param name="Name">The message name</param>
       /// <param name="Param">The message parameters</param>
       /// <returns></returns>
       int IPlugin.OnRequest (IPlugin iPlugin, string Name, object[] Param)
       {
           // Requests from the host go straight to the base class handler.
           return OnRequest(iPlugin,Name,Param);
       }
       #endregion

       #region public methods
       public override Bitmap GetIcon (string p_strImageIndex)
       {
           // The index must be stored before the interface property is read, because the Icon
           // getter builds the resource name from it.
           m_strImageIndex = p_strImageIndex;
           return ((IPlugin)this).Icon;
       }
       #endregion
       #region PlugIn implementation

       public PlugInClass()
       {
           // The plug-in id and config come first, because m_sConfigFile, m_sDataFile and
           // m_pluginImages are derived from m_plugin and every menu, wizard and run handler reads
           // them. The five wizard events are wired here once, for the life of the instance.
           m_sMainPluginId = "mainPluginLNSS8Id";
           m_plugin = new PluginConfig(m_sMainPluginId);
           CreateBrowserPlugin();
           m_sConfigFile = m_plugin.PluginConfigFile;
           m_sDataFile = m_plugin.PluginDataFile;
           m_strImageIndex = "";
           m_pluginImages = new PluginImages(m_plugin.SettingsXMLFile, m_plugin.ImagesFolder);

           // Events for wizard functions
           OnDelegateEditScheduledDefaultReports += new myWizardDelegate(openEditScheduledDefaultReportWizard);
           OnDelegateNewScheduledDefaultReports += new myWizardDelegate(openNewScheduledDefaultReportWizard);
           OnDelegateNewScheduledCustomReports += new myWizardDelegate(openNewScheduledCustomReportWizard);
           OnDelegateWizardForcedToClose += new myWizardDelegate(MsgThread);
           OnDelegateSpecialWizard += new myWizardDelegate(openSpecialWizard);
       }

       ~PlugInClass ()
       {
           // The hook is static, so finalizing any one instance uninstalls it for all instances
           // until the next PluginControl call installs it again.
           if(vHook!=null)
               vHook.UnInstallHook(); 
       }

       #region SubPlugin creation
       // function name : FavoriteReportsMenu
       // parameters : menuType
       // purpose : This function is used to create the SubPlugins for "Favorite Reports".
       private ActionsCollection FavoriteReportsMenu(MenuType menuType)
       {
           // Builds the actions for favourite nodes. The original id follows the fav prefix, so
           // favrep ids are built-in reports and favfilter ids are custom reports. Action names
           // such as Default:RunForLast7Days are exactly what EventOnAction_RunReport switches on,
           // so renaming one here also requires changing that switch.
           ActionsCollection actions = new ActionsCollection();
           // SetModule changes the section used by the shared Strings lookup, so every GetString
           // call below reads the ContextMenus texts.
           Strings.SetModule("ContextMenus");
           switch (menuType)
           {
               case MenuType.context:
                   if (m_strItemId.StartsWith("favrep") == true)
                   {
                       // The Run item has no handler; only its sub-actions call
                       // EventOnAction_RunReport. The exclusions use StartsWith, so any id that
                       // begins with a listed prefix also loses the last-scan entry, while the
                       // 7-day, 30-day and custom-date entries are always added.
                       ActionItem aRun = actions.Add("Default:Run", Strings.GetString("IDS_Run"), false);
                       // Do not create the "Run last scan" submenu for the network security log reports
                       if (!m_strItemId.StartsWith("favrepPlugInLNSS[T26]_NetworkSecurityLogByDate") &&
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T27]_NetworkSecurityLogByHost") &&
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T28]_NetworkComputerCompare") &&
                           // Do not create the "Run last scan" submenu for the trend reports as well.
                           !m_strItemId.StartsWith("favrepPlugInLNSS[E02]_Network_Vulnerability_Trend") &&
                           // Do not create the "Run last scan" submenu for the patch deployment reports as well.
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T30]_DeploymentsByDate") &&
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T29]_DeploymentsByHost") &&
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T31]_DeploymentsByPatch"))
                           aRun.SubActions.Add("Default:RunForLastScan", Strings.GetString("IDS_ForLastScan"), false, new EventOnAction(EventOnAction_RunReport));
                       aRun.SubActions.Add("Default:RunForLast7Days", Strings.GetString("IDS_ForLast7Days"), false, new EventOnAction(EventOnAction_RunReport));
                       aRun.SubActions.Add("Default:RunForLast30Days", Strings.GetString("IDS_ForLast30Days"), false, new EventOnAction(EventOnAction_RunReport));
                       aRun.SubActions.Add("Default:RunForCustomDate", Strings.GetString("IDS_ForCustomDate"), false, new EventOnAction(EventOnAction_RunReport));
                       actions.Add("Default:RemoveFromFavoritesList", Strings.GetString("IDS_RemoveFavList"), false, new EventOnAction(EventOnAction_RemoveFavoriteReport));
                      
                   }
                   // A favourite custom report gets a single Custom:Run. EventOnAction_RunReport
                   // does not list that name, so it falls to the default branch and runs with the
                   // Custom condition.
                   if (m_strItemId.StartsWith("favfilter") == true)
                   {
                       actions.Add("Custom:Run", Strings.GetString("IDS_Run"), false, new EventOnAction(EventOnAction_RunReport));
                       actions.Add("Custom:RemoveFromFavoritesList", Strings.GetString("IDS_RemoveFavList"), false, new EventOnAction(EventOnAction_RemoveFavoriteReport));
                   }
                   break;
               case MenuType.toolbar:
                   // The toolbar follows the same prefix rules and exclusions, but as flat buttons
                   // instead of a nested Run menu. Each button carries a new Bitmap loaded from
                   // the image file that m_pluginImages maps to the given key.
                   if (m_strItemId.StartsWith("favrep") == true)
                   {
                       if (!m_strItemId.StartsWith("favrepPlugInLNSS[T26]_NetworkSecurityLogByDate") &&
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T27]_NetworkSecurityLogByHost") &&
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T28]_NetworkComputerCompare") &&
                           // Do not create the "Run last scan" submenu for the trend reports as well.
                           !m_strItemId.StartsWith("favrepPlugInLNSS[E02]_Network_Vulnerability_Trend") &&
                           // Do not create the "Run last scan" submenu for the patch deployment reports as well.
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T30]_DeploymentsByDate") &&
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T29]_DeploymentsByHost") &&
                           !m_strItemId.StartsWith("favrepPlugInLNSS[T31]_DeploymentsByPatch"))
                           actions.Add("TbDefault:RunForLastScan", Strings.GetString("IDS_RunForLastScan"), true, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_LASTSCAN")), new EventOnAction(EventOnAction_RunReport));

                       actions.Add("TbDefault:RunForLast7Days", Strings.GetString("IDS_RunForLast7Days"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_LAST7DAYS")), new EventOnAction(EventOnAction_RunReport));
                       actions.Add("TbDefault:RunForLast30Days", Strings.GetString("IDS_RunForLast30Days"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_LAST30DAYS")), new EventOnAction(EventOnAction_RunReport));
                       actions.Add("TbDefault:RunForCustomDate", Strings.GetString("IDS_RunForCustomDate"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_CUSTOM")), new EventOnAction(EventOnAction_RunReport));
                       actions.Add("TbDefault:RemoveFromFavoritesList", Strings.GetString("IDS_RemoveFavList"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_REMOVE_FAVORITE")), new EventOnAction(EventOnAction_RemoveFavoriteReport));
                   }
                   if (m_strItemId.StartsWith("favfilter") == true)
                   {
                       actions.Add("TbCustom:Run", Strings.GetString("IDS_Run"), true, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_CUSTOM")), new EventOnAction(EventOnAction_RunReport));
                       actions.Add("TbCustom:RemoveFromFavoritesList", Strings.GetString("IDS_RemoveFavList"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_REMOVE_FAVORITE")), new EventOnAction(EventOnAction_RemoveFavoriteReport));
                   }
                   break;
           }
           return actions;
       }
       #endregion 

       #region normal_Menu
       // function name : NormalMenu
       // parameters : menuType
       // purpose : This function is used to create the SubPlugins for "Reports" or "Filters".
       private ActionsCollection NormalMenu(MenuType menuType)
       {
           // Builds the actions for rep (built-in report) and filter (custom report) nodes. Any
           // other prefix returns an empty collection, so the host shows no menu or toolbar for
           // that node.
           ActionsCollection actions = new ActionsCollection();

           Strings.SetModule("ContextMenus");
           switch (menuType)
           {
               case MenuType.context:
                   // Reports creation SubPlugins
                   if (m_strItemId.StartsWith("rep") == true)
                   {
                       // "Default:Run" : plugin message id for the "Run" subPlugin
                       // " Run" : plugin display string for the "Run" subPlugin
                       ActionItem aRun = actions.Add("Default:Run", Strings.GetString("IDS_Run"), false);
                       // Do not create the "Run last scan" submenu for the network security log reports
                       if (!m_strItemId.StartsWith("repPlugInLNSS[T26]_NetworkSecurityLogByDate") &&
                           !m_strItemId.StartsWith("repPlugInLNSS[T27]_NetworkSecurityLogByHost") &&
                           !m_strItemId.StartsWith("repPlugInLNSS[T28]_NetworkComputerCompare") &&
                           // Do not create the "Run last scan" submenu for the trend reports as well.
                           !m_strItemId.StartsWith("repPlugInLNSS[E02]_Network_Vulnerability_Trend") &&
                           // Do not create the "Run last scan" submenu for the patch deployment reports as well.
                           !m_strItemId.StartsWith("repPlugInLNSS[T30]_DeploymentsByDate") &&
                           !m_strItemId.StartsWith("repPlugInLNSS[T29]_DeploymentsByHost") &&
                           !m_strItemId.StartsWith("repPlugInLNSS[T31]_DeploymentsByPatch"))
                           aRun.SubActions.Add("Default:RunForLastScan", Strings.GetString("IDS_ForLastScan"), false, new EventOnAction(EventOnAction_RunReport));
                       aRun.SubActions.Add("Default:RunForLast7Days", Strings.GetString("IDS_ForLast7Days"), false, new EventOnAction(EventOnAction_RunReport));
                       aRun.SubActions.Add("Default:RunForLast30Days", Strings.GetString("IDS_ForLast30Days"), false, new EventOnAction(EventOnAction_RunReport));
                       aRun.SubActions.Add("Default:RunForCustomDate", Strings.GetString("IDS_ForCustomDate"), false, new EventOnAction(EventOnAction_RunReport));
                       
                       // The built-in report menu adds a favourite entry and a New submenu. The
                       // submenu starts either a custom report derived from this report or a
                       // scheduled report for it.
                       actions.Add("Default:AddToFavoritesList", Strings.GetString("IDS_AddFavList"), false, new EventOnAction(EventOnAction_AddFavoriteReport));

                       ActionItem aNew = actions.Add("Default:New", Strings.GetString("IDS_New"), true);
                       aNew.SubActions.Add("Default:NewCustomReport", Strings.GetString("IDS_CustomRep"), false, new EventOnAction(EventOnAction_NewCustomReport));
                       aNew.SubActions.Add("Default:NewScheduledReport", Strings.GetString("IDS_ScheduledRep"), false, new EventOnAction(EventOnAction_NewScheduledDefaultReport));
                       
                   }
                   // Filters creation SubPlugins
                   if (m_strItemId.StartsWith("filter") == true)
                   {
                       // A custom report can be run, edited, deleted, made a favourite or
                       // scheduled. It offers no date-range choices, so its run uses the Custom
                       // condition.
                       actions.Add("Custom:Run", Strings.GetString("IDS_Run"), false, new EventOnAction(EventOnAction_RunReport));
                       actions.Add("Custom:Edit", Strings.GetString("IDS_Edit"), false, new EventOnAction(EventOnAction_EditCustomReport));
                       actions.Add("Custom:Delete", Strings.GetString("IDS_Delete"), false, new EventOnAction(EventOnAction_DeleteCustomReport));
                       actions.Add("Custom:AddtoFavoritesList", Strings.GetString("IDS_AddFavList"), false, new EventOnAction(EventOnAction_AddFavoriteReport));
                       ActionItem aNew = actions.Add("Custom:New", Strings.GetString("IDS_New"), true);
                       aNew.SubActions.Add("Custom:NewScheduledReport", Strings.GetString("IDS_ScheduledRep"), false, new EventOnAction(EventOnAction_NewScheduledCustomReport));
                   }
                   break;
               case MenuType.toolbar:
                   // Reports creation SubPlugins
                   if (m_strItemId.StartsWith("rep") == true)
                   {
                       // The toolbar uses the same exclusion list as the context menu. Keep both
                       // lists, and the two in FavoriteReportsMenu, in step when a report is
                       // added.
                       if (!m_strItemId.StartsWith("repPlugInLNSS[T26]_NetworkSecurityLogByDate") &&
                           !m_strItemId.StartsWith("repPlugInLNSS[T27]_NetworkSecurityLogByHost") &&
                           !m_strItemId.StartsWith("repPlugInLNSS[T28]_NetworkComputerCompare") &&
                           // Do not create the "Run last scan" submenu for the trend reports as well.
                           !m_strItemId.StartsWith("repPlugInLNSS[E02]_Network_Vulnerability_Trend") &&
                           // Do not create the "Run last scan" submenu for the patch deployment reports as well.
                           !m_strItemId.StartsWith("repPlugInLNSS[T30]_DeploymentsByDate") &&
                           !m_strItemId.StartsWith("repPlugInLNSS[T29]_DeploymentsByHost") &&
                           !m_strItemId.StartsWith("repPlugInLNSS[T31]_DeploymentsByPatch"))
                           actions.Add("TbDefault:RunForLastScan", Strings.GetString("IDS_RunForLastScan"), true, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_LASTSCAN")), new EventOnAction(EventOnAction_RunReport));

                       actions.Add("TbDefault:RunForLast7Days", Strings.GetString("IDS_RunForLast7Days"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_LAST7DAYS")), new EventOnAction(EventOnAction_RunReport));
                       actions.Add("TbDefault:RunForLast30Days", Strings.GetString("IDS_RunForLast30Days"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_LAST30DAYS")), new EventOnAction(EventOnAction_RunReport));
                       actions.Add("TbDefault:RunForCustomDate", Strings.GetString("IDS_RunForCustomDate"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_CUSTOM")), new EventOnAction(EventOnAction_RunReport));
                       actions.Add("TbDefault:AddToFavoritesList", Strings.GetString("IDS_AddFavList"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_ADD_FAVORITE")), new EventOnAction(EventOnAction_AddFavoriteReport));
                       actions.Add("TbDefault:NewCustomReport", Strings.GetString("IDS_NewCustomRep"), true, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_NEW_CUSTOM")), new EventOnAction(EventOnAction_NewCustomReport));
                       actions.Add("TbDefault:NewScheduledReport", Strings.GetString("IDS_NewScheduledRep"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_NEW_SCHEDULED")), new EventOnAction(EventOnAction_NewScheduledDefaultReport));
                   }
                   // Filters creation SubPlugins
                   if (m_strItemId.StartsWith("filter") == true)
                   {
                       actions.Add("TbCustom:Run", Strings.GetString("IDS_Run"), true, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_RUN_CUSTOM")), new EventOnAction(EventOnAction_RunReport));
                       actions.Add("TbCustom:Edit", Strings.GetString("IDS_Edit"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_EDIT_CUSTOM")), new EventOnAction(EventOnAction_EditCustomReport));
                       actions.Add("TbCustom:Delete", Strings.GetString("IDS_Delete"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_DELETE_CUSTOM")), new EventOnAction(EventOnAction_DeleteCustomReport));
                       actions.Add("TbCustom:AddToFavoritesList", Strings.GetString("IDS_AddFavList"), false, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_ADD_FAVORITE")), new EventOnAction(EventOnAction_AddFavoriteReport));
                       actions.Add("TbCustom:NewScheduledReport", Strings.GetString("IDS_NewScheduledRep"), true, new Bitmap(m_pluginImages.GetImageFile("TOOLBAR_NEW_SCHEDULED")), new EventOnAction(EventOnAction_NewScheduledCustomReport));
                   }
                   break;
           }
           return actions;
       }
       #endregion

       /// <summary>
       /// Reads the sub-report query with no conditions so its placeholder tokens are intact, then
       /// fills them here. For example, conditions {"[Scans].[ScanId]=5", "ORDER BY x"} turn
       /// [%wherecondition] into " WHERE [Scans].[ScanId]=5", [%andcondition] into
       /// "[Scans].[ScanId]=5 AND " and [%sortcondition] into " ORDER BY x". Any exception is
       /// logged and gives an empty string.
       /// </summary>
       public override string GetSQLForSubReport(string p_sSubreport, string[] p_saConditions)
       {
           try
           {
               // If GetSqlString fails it returns null. The Replace calls below then throw, and
               // the catch turns that into an empty string.
               string sqlQuery = GetSqlString(p_sSubreport, null); //with no conditions
               if (p_saConditions != null && p_saConditions[0] != null && p_saConditions[0].Length > 0)
               {
                   string wherecondition = " WHERE " + p_saConditions[0];
                   string andcondition = p_saConditions[0] + " AND ";

                   sqlQuery = sqlQuery.Replace("[%wherecondition]", wherecondition);
                   sqlQuery = sqlQuery.Replace("[%andcondition]", andcondition);

                   //if there is a second condition add it to the sql
                   if (p_saConditions.Length > 1 && p_saConditions[1] != null && p_saConditions[1].Trim().Length != 0)
                   {
                       // The leading space keeps the sort text from running into whatever precedes
                       // the token in the query.
                       string sortcondition = " " + p_saConditions[1];
                       sqlQuery = sqlQuery.Replace("[%sortcondition]", sortcondition);
                   }
               }
               else
               {
                   // With no first condition, the where, and and strwhere tokens are replaced by
                   // empty text, and the query text is otherwise kept.
                   sqlQuery = sqlQuery.Replace("[%wherecondition]", "");
                   sqlQuery = sqlQuery.Replace("[%andcondition]", "");
                   sqlQuery = sqlQuery.Replace("[%strwherecondition]", "");
               }
               GfiLogging.GFILog.LogEntry(GFILogType.Message, "Subreport " + p_sSubreport + " Query : " + sqlQuery);
               return sqlQuery;
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
               return "";
           }
       }

       // function name : GetSortConditionString
       // parameters : [in] Filter 
       // Return value : is the string that will be inserted in the SQl query expression
       // Purpose : the function is used to apply the filter sorting on the SQL query.

       public string GetSortConditionString(Filter filter)
       {
           // A null filter shows a message box and returns an empty string, so the caller adds no
           // sort condition.
           if (filter == null)
           {
               MessageBox.Show("filter is null inside GetSortCondition");
               return "";
           }
           // The result is built as field, then direction keyword, then an optional inner field
           // and direction. For example, [Hosts].[Name] Ascending with an inner
           // [Scans].[CreatedOn] Descending gives " [Hosts].[Name] ASC, [Scans].[CreatedOn] DESC".
           // A direction other than these two words adds no keyword. With no field at all, the
           // result is only spaces, which GetInstantParamList drops through its Trim check.
           string sortCondition = " "; //leave a space in the beginning
           // The sort properties are read after the general tab is selected on the filter.
           filter.SelectTab("tabGeneral");
           string sortfield = filter.GetProperty("selectedSortField", true);
           sortCondition = sortCondition + sortfield + " ";
           string direction = filter.GetProperty("sortDirection", true);
           
           if (direction == "Ascending")
               sortCondition = sortCondition + "ASC";
           else if (direction == "Descending")
               sortCondition = sortCondition + "DESC";

           //Sorting for detailed reports
           string innerDirection = filter.GetProperty("innerSortDirection", true);
           string innerSortfield = filter.GetProperty("innerSelectedSortField", true);
           // The inner sort is appended only when both its field and its direction are non-blank,
           // so a half-filled detail sort is ignored entirely.
           if (innerDirection != null && innerDirection.Trim().Length != 0 && innerSortfield != null && innerSortfield.Trim().Length != 0)
           {
               sortCondition = sortCondition + ", " + innerSortfield;

               if (innerDirection == "Ascending")
                   sortCondition = sortCondition + " ASC";
               else if (innerDirection == "Descending")
                   sortCondition = sortCondition + " DESC";     
           }
           return sortCondition;
       }
       /// <summary>
       /// Control whose thread runs the wizard launchers through Invoke. For menu operations it is
       /// a new UserControl created on the calling thread; GetInstantParamList sets it to the
       /// host's AppCtrl.
       /// </summary>
       private UserControl ctrl;

       public override string GetPropertyPageTitle(bool bAddFilter)
       {
           // The title depends only on whether the page adds a filter or shows report properties.
           if (!bAddFilter)
               return "LNSS Report Properties";
           else
               return "Add LNSS Report Filter";
       }

       public override IEntityPlugin GetReportParams()
       {
           // A new parameters object is built on each call, from this plug-in's config and the
           // shared Strings.
           return new ReportParamsClass(this.m_plugin, this.Strings);
       }
       
       /// <summary>
       /// Loads the query named by p_sQueryId for the current m_sDatabaseType from the plug-in's
       /// query XML. It fills tokens from p_strConditions: index 0 gives the where and and filter,
       /// 1 the sort, 2 the compare, 3 the compare start. A null array returns the raw query with
       /// tokens intact, which GetSQLForSubReport relies on. Any exception is logged and returns
       /// null.
       /// </summary>
       public override string GetSqlString(string p_sQueryId, string[] p_strConditions)
       {
           try
           {
               GFILog.LogEntry(GFILogType.Message, "Starts Function GetSqlString()");
               GFILog.LogEntry(GFILogType.Message, "p_squeryId = " + p_sQueryId);

               reporterCRMI.Framework crmiFramework = new reporterCRMI.Framework();
               crmiFramework.SetXMLFileName(m_plugin.PluginQueriesFile);
               FilterFramework filterFramework = crmiFramework.SqlQueries;

               string sqlQuery = filterFramework.GetSqlQuery(p_sQueryId, m_sDatabaseType);

               if (p_strConditions == null)
               {
                   return sqlQuery;
               }

               string wherecondition = "";
               string andcondition = "";

               // When condition 0 is null or empty, both tokens become empty text and the query
               // runs unfiltered. The array must still have at least one element.
               if (p_strConditions[0] != null && p_strConditions[0].Length > 0)
               {
                   wherecondition = " WHERE " + p_strConditions[0];
                   andcondition = p_strConditions[0] + " AND ";
               }

               // For example, condition 0 "[Scans].[ScanId]=5" gives " WHERE [Scans].[ScanId]=5"
               // for queries without their own WHERE. It gives "[Scans].[ScanId]=5 AND " for
               // queries that append further terms after the token.
               sqlQuery = sqlQuery.Replace("[%wherecondition]", wherecondition);
               // The sort and compare tokens are replaced only when a value is given.
               // [%comparestartcondition] is the only one cleared when its value is missing.
               sqlQuery = sqlQuery.Replace("[%andcondition]", andcondition);

               //if there is a second condition add it to the sql
               if (p_strConditions.Length > 1 && p_strConditions[1] != null && p_strConditions[1].Length != 0)
                   sqlQuery = sqlQuery.Replace("[%sortcondition]", " " + p_strConditions[1]);

               //if there is a third condition add it to the sql
               if (p_strConditions.Length > 2 && p_strConditions[2] != null && p_strConditions[2].Length != 0)
                   sqlQuery = sqlQuery.Replace("[%comparecondition]", p_strConditions[2]);

               //if there is a fourth condition add it to the sql
               if (p_strConditions.Length > 3 && p_strConditions[3] != null && p_strConditions[3].Length != 0)
                   sqlQuery = sqlQuery.Replace("[%comparestartcondition]", p_strConditions[3]);
               else
                   sqlQuery = sqlQuery.Replace("[%comparestartcondition]", "");

               GFILog.LogEntry(GFILogType.Message, "<<<<<<<<<<<<<<<< GetSqlString SUCCESS");
               GFILog.LogEntry(GFILogType.Message, "<<<<<<<<<<<<<<<< " + sqlQuery);
               return sqlQuery;
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
               return null;
           }
       }

       /// <summary>
       /// Opens the custom-report wizard for a built-in report node. It loads the data XML
       /// positioned at the report, the filter queries XML and the report's config entry, and
       /// copies the report's properties into a new WizardData. On OK it adds a tree node under the
       /// report for the filter whose id the wizard left in wizData.FilterId.
       /// </summary>
       private void EventOnAction_NewCustomReport(object sender)
       {
           try
           {
               // The Wizards section must be selected before the wizard is built, because the
               // wizard receives this same Strings object.
               Strings.SetModule("Wizards"); 

               // read data file
               crmiFramework_filter = new reporterCRMI.Framework();
               crmiFramework_filter.SetXMLFileName(m_sDataFile);
               filterFramework = crmiFramework_filter.LNSSData;
               // The data framework is positioned at the report's tool before it is handed to the
               // wizard. FindFilter later searches the same framework instance.
               filterFramework.MoveToTool(m_strItemId);

               crmiFramework_query = new reporterCRMI.Framework();
               crmiFramework_query.SetXMLFileName(m_plugin.FilterQueriesFile);
               filterQuery = crmiFramework_query.LNSSFilterQuery;

               // read config file
               crmiFramework_config = new reporterCRMI.Framework();
               crmiFramework_config.SetXMLFileName(m_sConfigFile);
               curTool = crmiFramework_config.MainTool.FindTool(m_strItemId);

               wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.NewReport);
               wizData.FilterFramework = filterFramework;
               wizData.FilterQuery = filterQuery;
               wizData.ReportId = m_strItemId;
               wizData.ReportName = curTool.GetProperty("name");
               wizData.ReportDescription = curTool.GetProperty("description");
               // The full image path is used for the wizard icon and, on success, for both image
               // arguments of the new tree node.
               string imageIndex = System.IO.Path.Combine(m_plugin.ImagesFolder, curTool.GetProperty("imageIndex"));
               wizData.ReportIcon = new Bitmap(imageIndex);
               wizData.ReportIconIndex = curTool.GetProperty("imageIndex");
               wizData.DataFileName = m_sDataFile;
               wizData.DatabaseConnectionString = GetConnectionString();
               wizData.ReportParentId = curTool.GetProperty("parentId");
               wizData.QueryId = curTool.GetProperty("queryId");
               wizData.ReportFile = curTool.GetProperty("reportFile");
               wizData.ReportFileSQL = curTool.GetProperty("reportFileSQL");

               CustomReportsWizard frmReportWizard = new CustomReportsWizard(this.Strings, wizData);
               dlgRes = frmReportWizard.ShowDialog();
               if (dlgRes == DialogResult.OK)
               {
                   // The new filter is looked up on the same filterFramework object given to the
                   // wizard, using the id the wizard wrote into wizData. Its saved name becomes
                   // the node text.
                   Filter filter = filterFramework.FindFilter(wizData.FilterId);
                   _Framework.AddSubnodes(this, m_strItemId, m_sMainPluginId, filter.GetProperty("name", false), wizData.FilterId, imageIndex, imageIndex, false, false);
               }
               else
               {
                   // An empty error string means the user cancelled. Otherwise the wizard's own
                   // error text is logged.
                   if (frmReportWizard.GetError() == "")
                   {
                       GfiLogging.GFILog.LogEntry(GFILogType.Message, "Wizard has been canceled by the user.");
                   }
                   else
                   {
                       GfiLogging.GFILog.LogEntry(GFILogType.Error, frmReportWizard.GetError());
                   } //end else
               }
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
           }
       }

       //for context menu
       private void EventOnAction_EditCustomReport(object sender)
       {
           // Edits an existing custom report. m_strItemId is a filter id, so the config entry for
           // name, icon and report files is the parent report reached through GetParentID, while
           // the query id comes from the filter itself. On OK only the tree node's text changes,
           // to the filter's saved name.
           try
           {
               Strings.SetModule("Wizards"); 

               // read data file
               crmiFramework_filter = new reporterCRMI.Framework();
               crmiFramework_filter.SetXMLFileName(m_sDataFile);
               filterFramework = crmiFramework_filter.LNSSData;
               filterFramework.MoveToTool(m_strItemId);
               Filter filter = filterFramework.FindFilter(m_strItemId);

               crmiFramework_query = new reporterCRMI.Framework();
               crmiFramework_query.SetXMLFileName(m_plugin.FilterQueriesFile);
               filterQuery = crmiFramework_query.LNSSFilterQuery;

               // read config file
               crmiFramework_config = new reporterCRMI.Framework();
               crmiFramework_config.SetXMLFileName(m_sConfigFile);
               // A custom filter has no config entry of its own, so its parent built-in report
               // supplies the wizard's report properties.
               curTool = crmiFramework_config.MainTool.FindTool(filterFramework.GetParentID());

               wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.EditReport, m_strItemId);
               wizData.FilterFramework = filterFramework;
               wizData.FilterQuery = filterQuery;
               wizData.ReportId = curTool.GetProperty("id");
               wizData.ReportName = curTool.GetProperty("name");
               wizData.ReportDescription = curTool.GetProperty("description");
               wizData.ReportIcon = new Bitmap(System.IO.Path.Combine(m_plugin.ImagesFolder, curTool.GetProperty("imageIndex")));
               wizData.DataFileName = m_sDataFile;
               wizData.DatabaseConnectionString = GetConnectionString();
               wizData.ReportParentId = curTool.GetProperty("parentId");
               wizData.ReportFile = curTool.GetProperty("reportFile");
               wizData.ReportFileSQL = curTool.GetProperty("reportFileSQL");
               // The query id is read from the filter, not from the parent tool, so an edited
               // custom report keeps the query chosen when it was created.
               wizData.QueryId = filter.GetProperty("queryId", false);

               CustomReportsWizard frmReportWizard = new CustomReportsWizard(this.Strings, wizData);
               if (frmReportWizard.ShowDialog() == DialogResult.OK)
               {
                   Filter parentFilter = filterFramework.FindFilter(m_strItemId); // return to parent
                   RenameNodeOnly(parentFilter.GetProperty("name", false));
               }
               else
               {
                   if (frmReportWizard.GetError() == "")
                   {
                       GfiLogging.GFILog.LogEntry(GFILogType.Message, "Wizard has been canceled by the user.");
                   }
                   else
                   {
                       GfiLogging.GFILog.LogEntry(GFILogType.Error, frmReportWizard.GetError());
                   }
               }
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
           }
       }

       /// <summary>
       /// After a licence check and a Yes to the confirmation, runs DeleteReportThread on a
       /// foreground thread while the modal progress dialog blocks this thread. ShowDialog returns
       /// once that thread closes the dialog. Answering No does nothing.
       /// </summary>
       public void EventOnAction_DeleteCustomReport(object sender)
       {
           try
           {
               if(!GetValidLicenseKey()) 
                   return;
               Strings.SetModule("MessageBoxes"); 

               string strText = Strings.GetString("IDS_DeleteCustomRep");
               string strCaption = Strings.GetString("IDS_Confirm");
               DialogResult res = MessageBox.Show(((IWin32Window)(null)), strText,  strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
               if (res == DialogResult.Yes)
               {
                    m_LoadReportDialog = new ProgressDialog.LoadReportDialog(true /* cancel visible */);
                    try
                    {
                        havingMutex = false; /* will be a shared flag indicating whether a thread has ownership of the mutex; */
                        mut = new MutexClass(); /* init a mutex instance on the heap */
                        // ctrl is created here, on the calling thread, so the worker's Invoke
                        // calls come back to this thread. CreateControl gives it the window handle
                        // that Invoke needs.
                        ctrl = new UserControl();
                        ctrl.CreateControl();
                        Thread objThread = new Thread(new ThreadStart(DeleteReportThread)); /* create and init a thread object */
                        objThread.IsBackground = false;
                        objThread.Start(); //create and start a new thread using the thread object. calls the DeleteReportThread function 
                        m_LoadReportDialog.ShowDialog();
                    }
                    catch(Exception ex)
                    {
                       GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
                    }
               
                    return;
               }
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
           }
       }

       /// <summary>
       /// Runs the selected report. It checks the sender, the licence key and the scheduling
       /// service, then the native IP-count check, then, for keys where GetDataEx.GetData is
       /// non-zero, a scan-id check on the database. It finally maps the action name to a run
       /// condition for LoadReport. The finally block always clears m_bLoading and asks the host to
       /// refresh, even after an early return.
       /// </summary>
       public void EventOnAction_RunReport(object sender)
       {
           try
           {
               
               // A null sender returns before any check, because the action name read from it
               // chooses the run condition.
               if (sender == null || !GetValidLicenseKey() || !IsSchedulingServiceRunning())
                   return;

               PluginConfig plugInConfig = new PluginConfig("mainPluginLNSS8Id");
               PluginSettings settings = new PluginSettings(plugInConfig.SettingsDTAFile, plugInConfig.ConnectionStringFile);
               // Despite its name, m_sKey holds the database connection string. It is passed both
               // to the native check and to ADODB below.
               string m_sKey = settings.ConnectionString;

               Licensing licensing=new Licensing(plugInConfig.LicensingFile);
               string m_sLicensedKey=licensing.LicenseKey;

               int retVal = 0;
               int ipsInLicense = 0, ipsInDB=0;
               IntPtr in_ipsInLicense, in_ipsInDB;

               try
               {
                   in_ipsInLicense = new IntPtr(0);
                   in_ipsInDB = new IntPtr(0);

                   // A status of 0 copies the two counts out. -1 shows the invalid-key message. An
                   // exception, such as a missing nsslc.dll, becomes -2 and shows the
                   // database-failure message. Any other status goes on with both counts still 0.
                   retVal=ProcessData(m_sKey, m_sLicensedKey, out in_ipsInLicense, out in_ipsInDB);
                   GFILog.LogEntry(GFILogType.Message, "nsslc.dll ProcessData() returned : " + retVal);

                   if (retVal == 0)
                   {
                       ipsInLicense = in_ipsInLicense.ToInt32();
                       ipsInDB = in_ipsInDB.ToInt32();
                   }

               }
               catch (Exception e)
               {
                    GfiLogging.GFILog.LogEntry(GFILogType.Error, e.ToString());
                    retVal = -2;
               }

               if (retVal == -1)
               {
                   Strings.SetModule("MessageBoxes");
                   MessageBox.Show(Strings.GetString("IDS_InvalidKey"), Strings.GetString("IDS_LicenseIPNumberFailedDlg"));
                   return;
               }
               else if (retVal == -2)
               {
                   Strings.SetModule("MessageBoxes");
                   MessageBox.Show(Strings.GetString("IDS_LicenseDBFailed"), Strings.GetString("IDS_LicenseDBFailedDlg"));
                   return;
               }
                
               string message;
               // Stops when the database holds more IPs than the licence allows, unless the
               // licence count is -1. For example, licence 50 and database 60 shows the message,
               // while licence -1 and database 60 does not.
               if (ipsInLicense < ipsInDB && ipsInLicense != -1)
               {
                   Strings.SetModule("MessageBoxes");
                   message = Strings.GetFormatedString("IDS_LicenseIPNumberFailed", ipsInDB.ToString(), ipsInLicense.ToString());
                   MessageBox.Show(message, Strings.GetString("IDS_LicenseIPNumberFailedDlg"));
                   return;
               }

               // add this to make sure all is valid
               if (GetDataEx.GetData(m_sLicensedKey) != 0)
               {
                   int[] ScanIDs = { 490, 489, 488, 487, 486, 485, 484, 483, 482, 481, 480, 477, 125, 124, 123, 122, 118, 84, 83, 82, 81, 77, 63, 62, 61, 60, 56, 43, 42, 41, 40, 36, 23, 21, 20, 15 };
                   ArrayList scans = new ArrayList(ScanIDs);
                   bool bFound = true;
                   ADODB.ConnectionClass conn = new ADODB.ConnectionClass();
                   conn.Open(m_sKey, "", "", 0);
                   ADODB.RecordsetClass rs = new ADODB.RecordsetClass();
                   // Ids are read in descending order. The loop breaks at the first id not in the
                   // list, so bFound stays true only when every row is listed.
                   rs.Open("Select [ScanId] From [Scan] ORDER By [ScanId] Desc", conn, ADODB.CursorTypeEnum.adOpenDynamic, ADODB.LockTypeEnum.adLockOptimistic, (int)ADODB.CommandTypeEnum.adCmdText);
                   rs.MoveFirst();
                   while (!rs.EOF)
                   {
                       if (scans.Contains(int.Parse(rs.Fields["ScanId"].Value.ToString())) == false)
                       {
                           bFound = false;
                           break;
                       }
                       rs.MoveNext();
                   }
                   if (!bFound)
                   {
                       ResStrings stringsLocal = new ResStrings(plugInConfig.ModuleStringsFile);
                       stringsLocal.SetModule("LoadReportEx");
                       MessageBox.Show(stringsLocal.GetString("IDS_ErrorDB"), m_plugin.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                       return;
                   }
               }
             
               // m_bLoading stays set for the whole load and is cleared in finally, whatever path
               // the method takes.
               m_bLoading = true;
               string tmpId = "";
               // Favourite ids carry a three-character fav prefix. Removing it gives the
               // underlying id, so favfilter12 becomes filter12, while m_strItemId itself is left
               // unchanged here.
               if (m_strItemId.StartsWith("fav") == true)
               {
                   tmpId = m_strItemId.Remove(0, 3);
               }
               else
               {
                   tmpId = m_strItemId;

               }
               _Framework.SendRequest(null, "MainApp", "RefreshNodeBefore", false);
              
               ActionItem actionItem = (ActionItem)sender;
               // The condition strings chosen here must match the cases in GetInstantParamList,
               // which switches on the same text. Context-menu and toolbar names map to the same
               // condition. Any other name, such as Custom:Run, runs with Custom, which applies no
               // date range.
               switch (actionItem.Name)
               {
                   case "Default:RunForLastScan":
                   case "TbDefault:RunForLastScan":
                       LoadReport(tmpId, "LNSS7_LastScan");
                       break;

                   case "Default:RunForLast7Days":
                   case "TbDefault:RunForLast7Days":

                       LoadReport(tmpId, "LNSS7_Last7Days");
                       break;

                   case "Default:RunForLast30Days":
                   case "TbDefault:RunForLast30Days":

                       LoadReport(tmpId, "LNSS7_Last30Days");
                       break;

                   case "Default:RunForCustomDate":
                   case "TbDefault:RunForCustomDate":

                       LoadReport(tmpId, "LNSS_CustomDate");
                       break;

                   default:

                       LoadReport(tmpId, "Custom");
                       break;
               }
           }

           catch (Exception ex)
           {
               MessageBox.Show(ex.Message, "EventOnAction_RunReport");
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
           }
           finally
           {
               m_bLoading = false;
               _Framework.SendRequest(this, "MainApp", "UpdateToolbar", false);
               _Framework.SendRequest(null, "MainApp", "RefreshNodeAfter", false);
           }
       }


       //for Schedule wizard!!
       //for context menu
       public void EventOnAction_NewScheduledDefaultReport(object sender)
       {
           // WizardType must be set before the worker starts, because WorkerThread reads it to
           // decide which wizard data to build.
           WizardType = "NewScheduledDefaultReport";
           m_LoadReportDialog = new ProgressDialog.LoadReportDialog(true /* cancel visible */);
           try
           {
               // havingMutex is reset and a new MutexClass and control are created on this thread
               // before the worker starts. ShowDialog then blocks here until the worker closes the
               // progress dialog.
               havingMutex = false; /* will be a shared flag indicating whether a thread has ownership of the mutex; */
               Strings.SetModule("Wizards");
               mut = new MutexClass(); /* init a mutex instance on the heap */
               ctrl = new UserControl();
               ctrl.CreateControl();
               Thread objThread = new Thread(new ThreadStart(WorkerThread)); /* create and init a thread object */
               objThread.IsBackground = false;
               objThread.Start(); //create and start a new thread using the thread object. calls the WorkerThread function 
               m_LoadReportDialog.ShowDialog();
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
           }
       }

       /// <summary>
       /// Runs on ctrl's thread through Invoke, after WorkerThread has filled wizData. The wizard
       /// can call PassDataToWizard to rebuild its data. On OK the ScheduledReport node is told to
       /// add the new schedule. Abort and Ignore are not logged here; WorkerThread shows MsgThread
       /// for them after Invoke returns.
       /// </summary>
       private void openNewScheduledDefaultReportWizard()
       {
           try
           {
               CustomReportsWizard frmReportWizard = new CustomReportsWizard(this.Strings, wizData);
               frmReportWizard.passControl = new CustomReportsWizard.PassControl(PassDataToWizard);

               frmReportWizard.StartPosition = FormStartPosition.CenterScreen;

               dlgRes = frmReportWizard.ShowDialog();
               if (dlgRes == DialogResult.OK)
               {
                    _Framework.SendRequest(this, 
                    "ScheduledReport", // PluginId/Node NAME
                    "AddNewScheduledReport", 	// The custom message to be sent
                    false);	//The send requests in an async fashion 
               }
               else
               {
                   if (dlgRes != DialogResult.Abort && dlgRes != DialogResult.Ignore)
                   {
                       if (frmReportWizard.GetError() == "")
                           GfiLogging.GFILog.LogEntry(GFILogType.Message, "Wizard has been canceled.");
                       else
                           GfiLogging.GFILog.LogEntry(GFILogType.Error, frmReportWizard.GetError());
                   }
               }
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.ToString());
           }
       }

       /// <summary>
       /// Explains a forced close, chosen by dlgRes. Abort and Ignore each have their own text, and
       /// any other value shows nothing. WorkerThread and DeleteReportThread invoke it when the
       /// mutex is not obtained, and WorkerThread also invokes it after a wizard returns Abort or
       /// Ignore.
       /// </summary>
       private void MsgThread()
       {
           Strings.SetModule("Wizards");
           //Execute when wizard closed with the [x] button
           if (dlgRes == DialogResult.Abort)
               MessageBox.Show(Strings.GetString("IDS_MSGTHREAD_DIALOGRES_ABORT"),
                   Strings.GetString("IDS_WIZARD_CLOSED"),
                   MessageBoxButtons.OK, MessageBoxIcon.Information);
           if (dlgRes == DialogResult.Ignore)
               MessageBox.Show(Strings.GetString("IDS_MSGTHREAD_DIALOGRES_IGNORE"),
                   Strings.GetString("IDS_WIZARD_CLOSED"),
                   MessageBoxButtons.OK, MessageBoxIcon.Information);
       }
       /// <summary>
       /// Callback the wizard uses to get fresh WizardData. It branches on the type of the current
       /// wizData and replaces wizData with a newly loaded one of the same type, rereading the
       /// data, queries, config and schedule files. An unlisted type returns wizData unchanged.
       /// After an exception it returns whatever wizData holds at that point. The edit case returns
       /// null when the schedule or its parent's icon is missing.
       /// </summary>
       private Reporter.CustomReports.WizardData PassDataToWizard(object sender)
       {
           try
           {
               switch (wizData.Type)
               {
                   case Reporter.CustomReports.WizardType.NewScheduleGeneralReport:
                   
                        //--for schedule report--//
                        crmiFramework_filter = new reporterCRMI.Framework();
                        crmiFramework_filter.SetXMLFileName(m_sDataFile);
                        filterFramework = crmiFramework_filter.LNSSData;
                        filterFramework.MoveToTool(m_strItemId);

                        //--load search queries--//
                        crmiFramework_query = new reporterCRMI.Framework();
                        crmiFramework_query.SetXMLFileName(m_plugin.FilterQueriesFile);
                        filterQuery = crmiFramework_query.LNSSFilterQuery;

                        // read config file
                        crmiFramework_config = new reporterCRMI.Framework();
                        crmiFramework_config.SetXMLFileName(m_sConfigFile);
                        curTool = crmiFramework_config.MainTool.FindTool(m_strItemId);

                        wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.NewScheduleGeneralReport);
                        wizData.FilterFramework = filterFramework;
                        wizData.ScheduleFileName = reporterCRMI.Config.ScheduledReportsFile;
                        wizData.DataFileName = m_sDataFile;
                        wizData.DatabaseConnectionString = GetConnectionString();
                        wizData.FilterQuery = filterQuery;
                        wizData.ReportId = m_strItemId;
                        wizData.ReportName = curTool.GetProperty("name");
                        wizData.ReportDescription = curTool.GetProperty("description");
                        string imageIndex = curTool.GetProperty("imageIndex");
                        wizData.ReportIcon = new Bitmap(System.IO.Path.Combine(m_plugin.ImagesFolder, imageIndex));
                        wizData.ReportIconIndex = imageIndex;
                        wizData.ApplicationId = m_sMainPluginId;
                        wizData.ApplicationName = m_plugin.ProductName;
                        wizData.ReportParentId = curTool.GetProperty("parentId");
                        wizData.ScheduleId = "";
                        break;
                case Reporter.CustomReports.WizardType.NewScheduleCustomReport:
                    
                        //--load data--//
                        crmiFramework_filter = new reporterCRMI.Framework();
                        crmiFramework_filter.SetXMLFileName(m_sDataFile);
                        filterFramework = crmiFramework_filter.LNSSData;
                        filterFramework.MoveToTool(m_strItemId);

                        //--load search queries--//
                        crmiFramework_query = new reporterCRMI.Framework();
                        crmiFramework_query.SetXMLFileName(m_plugin.FilterQueriesFile);
                        filterQuery = crmiFramework_query.LNSSFilterQuery;

                        // read config file
                        crmiFramework_config = new reporterCRMI.Framework();
                        crmiFramework_config.SetXMLFileName(m_sConfigFile);
                        // For a custom report the icon and parent id come from the parent built-in
                        // report, reached through the data file's parent id.
                        curTool = crmiFramework_config.MainTool.FindTool(filterFramework.GetParentID());

                        wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.NewScheduleCustomReport);

                        wizData.ScheduleFileName = reporterCRMI.Config.ScheduledReportsFile;
                        wizData.DataFileName = m_sDataFile;
                        wizData.ReportId = m_strItemId;
                        string imageIndex_SCRN = curTool.GetProperty("imageIndex");

                        wizData.ReportIcon = new Bitmap(System.IO.Path.Combine(m_plugin.ImagesFolder, imageIndex_SCRN));
                        wizData.ReportIconIndex = imageIndex_SCRN;
                        wizData.ApplicationId = m_sMainPluginId;
                        wizData.ApplicationName = m_plugin.ProductName;
                        wizData.FilterQuery = filterQuery;
                        wizData.ReportParentId = curTool.GetProperty("parentId");
                        Filter filter = filterFramework.FindFilter(m_strItemId);
                        if (filter == null)
                            GfiLogging.GFILog.LogEntry(GFILogType.Error, "Unable to find parent custom report in xml file.");
                        wizData.QueryId = filter.GetProperty("queryId", false);
                        wizData.ReportFile = filter.GetProperty("reportFile", false);
                        wizData.ReportFileSQL = filter.GetProperty("reportFileSQL", false);
                    break;
                   case Reporter.CustomReports.WizardType.EditScheduleReport:

                        //--load search queries--//
                        crmiFramework_query = new reporterCRMI.Framework();
                        crmiFramework_query.SetXMLFileName(m_plugin.FilterQueriesFile);
                        filterQuery = crmiFramework_query.LNSSFilterQuery;

                        wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.EditScheduleReport);
                        wizData.ScheduleFileName = reporterCRMI.Config.ScheduledReportsFile;
                        wizData.DatabaseConnectionString = GetConnectionString();
                        wizData.FilterQuery = filterQuery;
                        wizData.ScheduleId = tempScheduleID;
                        wizData.DatabaseConnectionString = GetConnectionString();
                        wizData.ApplicationId = m_sMainPluginId;
                        wizData.ApplicationName = m_plugin.ProductName;

                        // The schedule is found by tempScheduleID, and its parentID names the
                        // report it runs. A missing schedule returns null to the wizard.
                        if (wizData.ScheduleSettings.MoveToReport(wizData.ScheduleId) == false)
                            return null;

                        string Id = wizData.ScheduleSettings.GetProperty("parentID");

                        wizData.ReportId = Id;
                        crmiFramework_filter = new reporterCRMI.Framework();
                        crmiFramework_filter.SetXMLFileName(m_sDataFile);
                        filterFramework = crmiFramework_filter.LNSSData;
                        filterFramework.MoveToTool(Id);
                        wizData.FilterFramework = filterFramework;

                        string imageIndex_SRE = "";
                        // A parent id starting with repPlugIn is a built-in report whose icon is
                        // in the config XML. Any other id is treated as a custom filter, whose
                        // icon is a property of the filter in the data XML.
                        if (Id.StartsWith("repPlugIn"))
                        {
                            crmiFramework_config = new reporterCRMI.Framework();
                            crmiFramework_config.SetXMLFileName(m_sConfigFile);
                            curTool = crmiFramework_config.MainTool.FindTool(Id);
                            imageIndex_SRE = curTool.GetProperty("imageIndex");
                        }
                        else
                        {
                            crmiFramework_filter = new reporterCRMI.Framework();
                            crmiFramework_filter.SetXMLFileName(m_sDataFile);
                            filterFramework = crmiFramework_filter.LNSSData;
                            filterFramework.MoveToTool(Id);

                            Filter filter_SRE = filterFramework.FindFilter(Id);
                            if (filter_SRE != null)
                                imageIndex_SRE = filter_SRE.GetProperty("imageIndex", false);
                        }

                        // An empty icon index means the parent was not found, so the wizard
                        // receives null instead of partly filled data.
                        if (imageIndex_SRE != "")
                        {
                            wizData.ReportIcon = new Bitmap(System.IO.Path.Combine(m_plugin.ImagesFolder, imageIndex_SRE));
                            wizData.ReportIconIndex = imageIndex_SRE;
                        }
                        else
                        {
                            GfiLogging.GFILog.LogEntry(GFILogType.Message, "Unable to focus to parent report!");
                            return null;
                        }

                        break;
                }
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
           }

           return wizData;
       }

       // function name : PassDataToWizard
       // parameters : eventsender object
       // return type : WizardData - data required for wizard to operate in plugin context
       // purpose : Loads up datafiles - framework filter, queries, schedule xml.
       // its a callback function for the wizard.


       #endregion
       private void WorkerThread()
        {
            // Runs on a foreground thread in two phases. First it takes the named global mutex
            // while updating the progress dialog, then closes the dialog so ShowDialog on the UI
            // thread returns. Then it builds wizData for WizardType, releases the mutex, and
            // invokes the matching wizard launcher on ctrl's thread.
            ProgressDialog.IProgressCallback dlg=m_LoadReportDialog;
            dlg.SetText(Strings.GetString("IDS_SYNCH"));
            try
            {
                //Add code to wait for mutex
                GFILog.LogEntry(GFILogType.Message, "Attempting to create mutex.");
                
                // A return other than 1 from createMutex ends the thread at once. The finally
                // still closes the progress dialog, and no wizard opens.
                if (mut.createMutex(false, "Global\\My.Mutex.Test") != 1)
                {
                    GFILog.LogEntry(GFILogType.Message, "Error or locked mutex");
                    return;
                }
                
                // Up to 20 waits of 500 ms, about ten seconds in all. Each wait first moves the
                // bar on by 5, so twenty failed waits fill it to 100 just as the thread gives up.
                for (int i = 0; i < 20; i++)
                {
                    dlg.Increment(5);
                    if (mut.waitMutex(500, false))
                    {
                        havingMutex = true;
                        dlg.StepTo(100);
                        Thread.Sleep(50);
                        break;
                    }
                }
                // Without ownership, the dialog ends, MsgThread runs through Invoke, and the
                // thread returns without showing a wizard.
                if (!havingMutex)
                {
                    //signal that the thread is aborting and ask wizard form to close
                    GFILog.LogEntry(GFILogType.Message, "Aborting synchronization process ...");
                    dlg.End();
                    dlgRes = DialogResult.Abort;
                    ctrl.Invoke(OnDelegateWizardForcedToClose);
                    return;
                }
                GFILog.LogEntry(GFILogType.Message, "Having mutex.");
                dlg.StepTo(100);
                dlg.End();
                havingMutex = true;
            }
            catch (Exception ex)
            {
                GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.ToString());
            }
            finally
            {
                // This finally closes the progress dialog on every path of the first phase, which
                // releases the ShowDialog call blocked in the entry method.
                if (dlg != null)
                    dlg.End();
                m_LoadReportDialog.Close();
            }
            try
            {
                // Only the three values set by the entry methods are handled here. An early return
                // in the first phase skips this switch entirely.
                switch (WizardType)
                {
                    case "EditScheduledDefaultReport":
                        GFILog.LogEntry(GFILogType.Message, "Preparing data for Wizard...");

                        //--load search queries--//
                        reporterCRMI.Framework crmiQuery = new reporterCRMI.Framework();
                        crmiQuery.SetXMLFileName(m_plugin.FilterQueriesFile);
                        filterQuery = crmiQuery.LNSSFilterQuery;

                        wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.EditScheduleReport);
                        wizData.ScheduleFileName = reporterCRMI.Config.ScheduledReportsFile;
                        wizData.DatabaseConnectionString = GetConnectionString();
                        wizData.FilterQuery = filterQuery;
                        wizData.ReportId = m_strItemId;
                        wizData.ScheduleId = tempScheduleID;
                        wizData.ApplicationId = m_sMainPluginId;
                        wizData.ApplicationName = m_plugin.ProductName;

                        string parentIDEdit = "";
                        // If the schedule is not found, the parent id stays empty, the icon lookup
                        // below fails, and the method returns before any wizard is shown. The
                        // outer finally still releases the mutex.
                        if (wizData.ScheduleSettings.MoveToReport(wizData.ScheduleId) == true)
                            parentIDEdit = wizData.ScheduleSettings.GetProperty("parentID");
                        else
                            GFILog.LogEntry(GFILogType.Error, "Unable to find the scheduled report.");

                        wizData.ReportId = parentIDEdit;
                        crmiFramework_filter = new reporterCRMI.Framework();
                        crmiFramework_filter.SetXMLFileName(m_sDataFile);
                        filterFramework = crmiFramework_filter.LNSSData;
                        filterFramework.MoveToTool(parentIDEdit);
                        wizData.FilterFramework = filterFramework;

                        string imageIndexEdit = "";
                        // As in PassDataToWizard, a repPlugIn prefix means a built-in report with
                        // its icon in the config XML, and any other id means a custom filter in
                        // the data XML.
                        if (parentIDEdit.StartsWith("repPlugIn"))
                        {
                            crmiFramework_config = new reporterCRMI.Framework();
                            crmiFramework_config.SetXMLFileName(m_sConfigFile);
                            curTool = crmiFramework_config.MainTool.FindTool(parentIDEdit);
                            imageIndexEdit = curTool.GetProperty("imageIndex");
                        }
                        else
                        {
                            crmiFramework_filter = new reporterCRMI.Framework();
                            crmiFramework_filter.SetXMLFileName(m_sDataFile);
                            filterFramework = crmiFramework_filter.LNSSData;
                            filterFramework.MoveToTool(parentIDEdit);
                            Filter filterEdit = filterFramework.FindFilter(parentIDEdit);

                            if (filterEdit != null)
                            {
                                imageIndexEdit = filterEdit.GetProperty("imageIndex", false);
                            }
                        }

                        if (imageIndexEdit != "")
                        {
                            wizData.ReportIcon = new Bitmap(System.IO.Path.Combine(m_plugin.ImagesFolder, imageIndexEdit));
                            wizData.ReportIconIndex = imageIndexEdit;
                        }
                        else
                        {
                            GfiLogging.GFILog.LogEntry(GFILogType.Message, "Unable to focus to parent report!");
                            return;
                        }

                        // The mutex is released before Invoke, because Invoke blocks until the
                        // wizard closes. Holding it that long would keep every other waiter on the
                        // same named mutex blocked for the whole wizard session.
                        if (havingMutex)
                        {
                            mut.releaseMutex();
                            havingMutex = false;
                            GFILog.LogEntry(GFILogType.Message, "Released the mutex.");
                        }

                        ctrl.Invoke(OnDelegateEditScheduledDefaultReports);
                        break;
                    case "NewScheduledDefaultReport":
                        GFILog.LogEntry(GFILogType.Message, "Preparing data for Wizard...");
                        //New scheduled report
                        //--for schedule report--//
                        crmiFramework_filter = new reporterCRMI.Framework();
                        crmiFramework_filter.SetXMLFileName(m_sDataFile);
                        filterFramework = crmiFramework_filter.LNSSData;
                        filterFramework.MoveToTool(m_strItemId);

                        //--load search queries--//
                        crmiFramework_query = new reporterCRMI.Framework();
                        crmiFramework_query.SetXMLFileName(m_plugin.FilterQueriesFile);
                        filterQuery = crmiFramework_query.LNSSFilterQuery;

                        // read config file
                        crmiFramework_config = new reporterCRMI.Framework();
                        crmiFramework_config.SetXMLFileName(m_sConfigFile);
                        // New scheduled default reports take the name, description, icon, report
                        // files and query id from the report's own config entry, found by
                        // m_strItemId.
                        curTool = crmiFramework_config.MainTool.FindTool(m_strItemId);

                        wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.NewScheduleGeneralReport);
                        wizData.FilterFramework = filterFramework;
                        wizData.ScheduleFileName = reporterCRMI.Config.ScheduledReportsFile;
                        wizData.DataFileName = m_sDataFile;
                        wizData.DatabaseConnectionString = GetConnectionString();
                        wizData.FilterQuery = filterQuery;
                        wizData.ReportId = m_strItemId;
                        wizData.ReportName = curTool.GetProperty("name");
                        wizData.ReportDescription = curTool.GetProperty("description");
                        string imageIndex = curTool.GetProperty("imageIndex");
                        wizData.ReportIcon = new Bitmap(System.IO.Path.Combine(m_plugin.ImagesFolder, imageIndex));
                        wizData.ReportIconIndex = imageIndex;
                        wizData.ApplicationId = m_sMainPluginId;
                        wizData.ApplicationName = m_plugin.ProductName;
                        wizData.ReportParentId = curTool.GetProperty("parentId");
                        wizData.ReportFile = curTool.GetProperty("reportFile");
                        wizData.ReportFileSQL = curTool.GetProperty("reportFileSQL");
                        wizData.ScheduleId = "";
                        wizData.QueryId = curTool.GetProperty("queryId");

                        if (havingMutex)
                        {
                            mut.releaseMutex();
                            havingMutex = false;
                            GFILog.LogEntry(GFILogType.Message, "Released the mutex.");
                        }

                        ctrl.Invoke(OnDelegateNewScheduledDefaultReports);
                        break;
                    case "NewScheduledCustomReport":
                        GFILog.LogEntry(GFILogType.Message, "Preparing data for Wizard...");
                        //New scheduled custom report
                        //--load data--//
                        crmiFramework_filter = new reporterCRMI.Framework();
                        crmiFramework_filter.SetXMLFileName(m_sDataFile);
                        filterFramework = crmiFramework_filter.LNSSData;
                        filterFramework.MoveToTool(m_strItemId);

                        // read config file
                        crmiFramework_config = new reporterCRMI.Framework();
                        crmiFramework_config.SetXMLFileName(m_sConfigFile);
                        // A scheduled custom report finds its config entry through the data file's
                        // parent id, because the custom filter has no entry of its own.
                        curTool = crmiFramework_config.MainTool.FindTool(filterFramework.GetParentID());

                        wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.NewScheduleCustomReport);

                        wizData.ScheduleFileName = reporterCRMI.Config.ScheduledReportsFile;
                        wizData.DataFileName = m_sDataFile;
                        wizData.ReportId = m_strItemId;

                        string imageIndex_SCRN = curTool.GetProperty("imageIndex");

                        wizData.ReportIcon = new Bitmap(System.IO.Path.Combine(m_plugin.ImagesFolder, imageIndex_SCRN));
                        wizData.ReportIconIndex = imageIndex_SCRN;
                        wizData.ApplicationId = m_sMainPluginId;
                        wizData.ApplicationName = m_plugin.ProductName;
                        wizData.ReportParentId = curTool.GetProperty("parentId");
                        Filter filter = filterFramework.FindFilter(m_strItemId);
                        if (filter == null)
                            GfiLogging.GFILog.LogEntry(GFILogType.Error, "Unable to find parent custom report in xml file.");
                        // The description comes from the custom filter rather than from its parent
                        // report.
                        wizData.ReportDescription = filter.GetProperty("description", false);

                        if (havingMutex)
                        {
                            mut.releaseMutex();
                            havingMutex = false;
                            GFILog.LogEntry(GFILogType.Message, "Released the mutex.");
                        }

                        ctrl.Invoke(OnDelegateNewScheduledCustomReports);
                        break;
                    default:
                        //wrong wizardtype value
                        GFILog.LogEntry(GFILogType.Error, "Incorrect wizardType value!");
                        break;
                }
            }
            catch (Exception ex)
            {
                GfiLogging.GFILog.LogEntry(GFILogType.Error, "Exception occurred: " + ex.Message);
            }
            finally
            {
                // Last release point for the mutex. The havingMutex check keeps it from releasing
                // twice after a branch has already released it.
                try
                {
                    //Release mutex signalling that we are ready with the file!
                    if (havingMutex)
                    {
                        mut.releaseMutex();
                        havingMutex = false;
                        GFILog.LogEntry(GFILogType.Message, "Released the mutex.");
                    }
                }
                catch (Exception ex)
                {
                   GfiLogging.GFILog.LogEntry(GFILogType.Error, "Exception occurred: " + ex.Message);
                }
            }

            // After the wizard returns, an Abort or Ignore result makes MsgThread explain the
            // forced close. This line is not reached after an early return inside the switch.
            if (dlgRes == DialogResult.Abort || dlgRes == DialogResult.Ignore)
                ctrl.Invoke(OnDelegateWizardForcedToClose);
        }

       //context menu function for sending custom reports to scheduled context menu
       public void EventOnAction_NewScheduledCustomReport(object sender)
       {
           // Same start-up as EventOnAction_NewScheduledDefaultReport, with WorkerThread taking
           // its custom-report branch.
           WizardType = "NewScheduledCustomReport";
           m_LoadReportDialog = new ProgressDialog.LoadReportDialog(true /* cancel visible */);
           try
           {
               havingMutex = false; /* will be a shared flag indicating whether a thread has ownership of the mutex; */
               Strings.SetModule("Wizards");
               mut = new MutexClass(); /* init a mutex instance on the heap */
               ctrl = new UserControl();
               ctrl.CreateControl();
               Thread objThread = new Thread(new ThreadStart(WorkerThread)); /* create and init a thread object */
               objThread.IsBackground = false;
               objThread.Start(); //create and start a new thread using the thread object. calls the WorkerThread function 
               m_LoadReportDialog.ShowDialog();
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
           }

       }

       //context menu function for sending custom reports to scheduled context menu
       private void openNewScheduledCustomReportWizard()
       {

           // Runs on ctrl's thread through Invoke once WorkerThread has built the
           // ScheduleCustomReport_New data. On OK it asks the ScheduledReport node to add the
           // schedule. Abort and Ignore are left for WorkerThread to report, and other results log
           // cancellation or the wizard's error.
           try
           {
               CustomReportsWizard frmReportWizard = new CustomReportsWizard(this.Strings, wizData);
               frmReportWizard.passControl = new CustomReportsWizard.PassControl(PassDataToWizard);

               frmReportWizard.StartPosition = FormStartPosition.CenterScreen;

               dlgRes = frmReportWizard.ShowDialog();
               if (dlgRes == DialogResult.OK)
               {
                   _Framework.SendRequest(this, 
                   "ScheduledReport", // PluginId/Node NAME
                   "AddNewScheduledReport", 	// The custom message to be sent
                   false);	//The send requests in an async fashion 
               }
               else
               {
                   if (dlgRes == DialogResult.Abort || dlgRes == DialogResult.Ignore)
                   {
                   }
                   else
                   {
                       if (frmReportWizard.GetError() == "")
                           GfiLogging.GFILog.LogEntry(GFILogType.Message, "Wizard has been canceled.");
                       else
                           GfiLogging.GFILog.LogEntry(GFILogType.Error, frmReportWizard.GetError());
                   }
               }
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.ToString());
           }
       }

        /// <summary>
        /// Marks a report or a custom filter as a favourite. rep ids are flagged in the config XML,
        /// and any other id is treated as a filter in the data XML. A flag already at 1 shows a
        /// message and stops. Otherwise, after a Yes, the host is asked to add a node with the id
        /// fav plus the item id, and then the flag is saved.
        /// </summary>
        public void EventOnAction_AddFavoriteReport(object sender)
        {
            try
            {
                Strings.SetModule("MessageBoxes");
        
                // modify data in config file
                if (m_strItemId.StartsWith("rep") == true)
                {
                    reporterCRMI.Framework crmi = new reporterCRMI.Framework();
                    crmi.SetXMLFileName(m_sConfigFile);
                    FxTool curTool = crmi.MainTool.FindTool(m_strItemId);

                    if (curTool.GetProperty("favorite") == "1")
                    {
                        MessageBox.Show(Strings.GetString("IDS_AlreadyFavorite"), Strings.GetString("IDS_FavRepExists"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    if (MessageBox.Show(Strings.GetString("IDS_AddFavoriteRep"), Strings.GetString("IDS_Confirm"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The same full image path is sent for both images of the favourite node.
                        string imageIndex = System.IO.Path.Combine(m_plugin.ImagesFolder, curTool.GetProperty("imageIndex"));
                        _Framework.SendRequest(this, "MainApp", "AddFavoriteReport", false,
                            this,
                            curTool.GetProperty("name"),
                            "fav" + m_strItemId,
                            imageIndex,
                            imageIndex,
                            m_sMainPluginId);

                        // The flag is saved only after the host request, so a failing SendRequest
                        // leaves the file unchanged and the catch logs the error.
                        curTool.SetProperty("favorite", "1");
                        curTool.SaveConfig(m_sConfigFile);
                    }
                }
                else
                {
                    reporterCRMI.Framework crmi = new reporterCRMI.Framework();
                    crmi.SetXMLFileName(m_sDataFile);

                    FilterFramework filterFramework = crmi.LNSSData;
                    filterFramework.MoveToTool(m_strItemId);
                    Filter filter = filterFramework.FindFilter(m_strItemId);

                    if (filter.GetProperty("favorite", false) == "1")
                    {
                        MessageBox.Show(Strings.GetString("IDS_AlreadyFavorite"), Strings.GetString("IDS_FavRepExists"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    if (MessageBox.Show(Strings.GetString("IDS_AddFavoriteRep"), Strings.GetString("IDS_Confirm"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // read config file for image info
                        reporterCRMI.Framework configCrmi = new reporterCRMI.Framework();
                        configCrmi.SetXMLFileName(m_sConfigFile);
                        // Custom filters take their favourite icon from the parent built-in
                        // report's config entry.
                        FxTool parentTool = configCrmi.MainTool.FindTool(filterFramework.GetParentID());

                        string imageIndex = System.IO.Path.Combine(m_plugin.ImagesFolder, parentTool.GetProperty("imageIndex"));

                        _Framework.SendRequest(this, "MainApp", "AddFavoriteReport", false,
                            this,
                            filter.GetProperty("name", false),
                            "fav" + m_strItemId,
                            imageIndex,
                            imageIndex,
                            m_sMainPluginId);

                        filter.SetProperty("favorite",false, "1");
                        filter.SaveFilters(m_sDataFile);
                    }
                }
            }
            catch (Exception ex)
            {
                GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
            }
        }

        /// <summary>
        /// After confirmation, clears the favourite flag in the config XML for favrep ids, or in
        /// the data XML otherwise, and asks the host to remove the node. The id passed to FindTool,
        /// FindFilter and the host keeps its fav prefix.
        /// </summary>
        public void EventOnAction_RemoveFavoriteReport(object sender)
        {
            try
            {
                Strings.SetModule("MessageBoxes");

                if (MessageBox.Show(Strings.GetString("IDS_RemoveFavoriteRep"), Strings.GetString("IDS_Confirm"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    if (m_strItemId.StartsWith("favrep") == true)
                    {
                        reporterCRMI.Framework crmi = new reporterCRMI.Framework();
                        crmi.SetXMLFileName(m_sConfigFile);
                        FxTool curTool = crmi.MainTool.FindTool(m_strItemId);
                        curTool.SetProperty("favorite", "0");
                        curTool.SaveConfig(m_sConfigFile);
                    }
                    else
                    {
                        reporterCRMI.Framework crmi = new reporterCRMI.Framework();
                        crmi.SetXMLFileName(m_sDataFile);

                        FilterFramework filterFramework = crmi.LNSSData;
                        filterFramework.MoveToTool(m_strItemId);
                        Filter filter = filterFramework.FindFilter(m_strItemId);

                        filter.SetProperty("favorite", false, "0");
                        filter.SaveFilters(m_sDataFile);
                    }

                    _Framework.SendRequest(this, "MainApp", "RemoveFavoriteReport", false, m_strItemId, m_sMainPluginId);
                }
            }
            catch (Exception ex)
            {
                GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
            }
        }

       #region Wizard methods

       /// <summary>
       /// Entry point the host calls to edit a schedule. It stores the id for the worker, starts
       /// WorkerThread in edit mode and returns 1 once the progress dialog closes, or -1 if
       /// starting fails. The return does not wait for the wizard, which runs later through Invoke.
       /// </summary>
       public override int EditScheduledDefaultReportSettings(string sScheduleId)
       {
           
           tempScheduleID = sScheduleId;
           WizardType = "EditScheduledDefaultReport";

           m_LoadReportDialog = new ProgressDialog.LoadReportDialog(true /* cancel visible */);
           try
           {
               havingMutex = false; /* will be a shared flag indicating whether a thread has ownership of the mutex; */
               Strings.SetModule("Wizards");
               mut = new MutexClass(); /* init a mutex instance on the heap */
               ctrl = new UserControl();
               ctrl.CreateControl();
               Thread objThread = new Thread(new ThreadStart(WorkerThread)); /* create and init a thread object */
               objThread.IsBackground = false;
               objThread.Start(); //create and start a new thread using the thread object. calls the WorkerThread function 
               m_LoadReportDialog.ShowDialog();
               return 1;
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
               return -1;
           }
       }
       //for Generation
       private void openEditScheduledDefaultReportWizard()
       {

           // On OK nothing more is done here, and Abort and Ignore are left to WorkerThread. Only
           // cancellation or a wizard error is logged.
           try
           {
               CustomReportsWizard frmReportWizard = new CustomReportsWizard(this.Strings, wizData);
               frmReportWizard.passControl = new CustomReportsWizard.PassControl(PassDataToWizard);

               frmReportWizard.StartPosition = FormStartPosition.CenterScreen;

               dlgRes = frmReportWizard.ShowDialog();
               if (dlgRes == DialogResult.OK)
               {

               }
               else
               {
                   if (dlgRes == DialogResult.Abort || dlgRes == DialogResult.Ignore)
                   {

                   }
                   else
                   {
                       if (frmReportWizard.GetError() == "")
                           GfiLogging.GFILog.LogEntry(GFILogType.Message, "Wizard has been canceled by the user.");
                       else
                           GfiLogging.GFILog.LogEntry(GFILogType.Error, frmReportWizard.GetError());
                   }
               }
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.ToString());
           }
       }

       /// <summary>
       /// Shows the wizard for the special types (select date, profile, compare) on ctrl's thread.
       /// It always clears SpecialWizardOpened, which ends the wait loop in GetInstantParamList. On
       /// OK it reloads the data file and looks up the default or named filter, removing a fav
       /// prefix from m_strItemId in place.
       /// </summary>
       private void openSpecialWizard()
       {
           CustomReportsWizard frmReportWizard = new CustomReportsWizard(this.Strings, wizData);

           frmReportWizard.StartPosition = FormStartPosition.CenterScreen;
           dlgRes = frmReportWizard.ShowDialog();

           if (dlgRes == DialogResult.OK)
           {
               this.crmiFramework_config = new reporterCRMI.Framework();
               crmiFramework_config.SetXMLFileName(this.m_sDataFile);
               this.filterFramework = crmiFramework_config.LNSSData;
               this.filterFramework.MoveToTool(this.m_strItemId);

               Filter filter = null;
               if (m_strItemId.StartsWith("fav"))
                   m_strItemId = m_strItemId.Remove(0, 3);

               if (m_strItemId.StartsWith("repPlugIn"))
               {
                   filter = filterFramework.GetDefaultFilter();
               }
               else if (m_strItemId.StartsWith("filter"))
               {
                   filter = filterFramework.FindFilter(m_strItemId);
               }
               GfiLogging.GFILog.LogEntry(GFILogType.Message, "The wizard has been succeeded.");
           }
           else
           {
               // Cancel is logged as a user choice. Any other non-OK result logs the wizard's
               // error. In both cases dlgRes tells the caller to stop the run.
               if (dlgRes == DialogResult.Cancel)
               {
                   GfiLogging.GFILog.LogEntry(GFILogType.Message, "The wizard has been canceled by the user.");
                   SpecialWizardOpened = false;
                   return;
               }
               else
               {
                   GfiLogging.GFILog.LogEntry(GFILogType.Error, frmReportWizard.GetError());
                   SpecialWizardOpened = false;
                   return;
               }
           }
           SpecialWizardOpened = false;
       }

       private void WorkerDateSpecialThread()
       {
           // Builds SelectDate wizard data around filterSpecial, which GetInstantParamList set
           // just before starting this thread. It then runs openSpecialWizard on ctrl's thread.
           Strings.SetModule("Wizards");
           wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.CustomDateSpecify);
           wizData.UseFilter = filterSpecial;
           wizData.ReportId = m_strItemId;
           wizData.DataFileName = m_sDataFile;

           ctrl.Invoke(OnDelegateSpecialWizard);
       }
       private void WorkerProfileSpecialThread()
       {
           // Same as the date thread, but for the profile wizard, which also receives the database
           // connection string.
           Strings.SetModule("Wizards");
           wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.CustomProfileTargetSpecify);
           wizData.DatabaseConnectionString = GetConnectionString();
           wizData.UseFilter = filterSpecial;
           wizData.ReportId = m_strItemId;
           wizData.DataFileName = m_sDataFile;

           ctrl.Invoke(OnDelegateSpecialWizard);
       }
       private void WorkerCompareSpecialThread()
       {
           // Same again for the compare wizard, which also receives the connection string.
           Strings.SetModule("Wizards");
           wizData = new Reporter.CustomReports.WizardData(Reporter.CustomReports.WizardType.CustomCompareSpecify);
           wizData.DatabaseConnectionString = GetConnectionString();
           wizData.UseFilter = filterSpecial;
           wizData.ReportId = m_strItemId;
           wizData.DataFileName = m_sDataFile;

           ctrl.Invoke(OnDelegateSpecialWizard);
       }

       /// <summary>
       /// Returns four query conditions: [0] the combined where text, [1] the sort text, [2] the
       /// compare text and [3] a compare-start clause, matching the indices GetSqlString fills.
       /// Before that it may show compare, profile or date wizards. Each runs through Invoke on
       /// AppCtrl's thread while this method pumps messages until SpecialWizardOpened clears. A
       /// non-OK result returns null so the run is abandoned, and exceptions also give null.
       /// </summary>
       public override string[] GetInstantParamList(string sRunCondition, string sConnectionString, string sDatabaseType, UserControl AppCtrl)
       {
           GfiLogging.GFILog.LogEntry(GFILogType.Message, "It enters in GetInstantParamList");
           try
           {
               #region for special selection and date dialog box
               reporterCRMI.Framework crmiFramework = new reporterCRMI.Framework();
               crmiFramework.SetXMLFileName(m_sDataFile);
               FilterFramework filterFramework = crmiFramework.LNSSData;
               filterFramework.MoveToTool(m_strItemId);

               // filterSpecial is reset so a filter left from a previous run cannot reach the
               // wizards or the selection helpers.
               filterSpecial = null;
               //get the default filter
               if (m_strItemId.StartsWith("fav"))
                   m_strItemId = m_strItemId.Remove(0, 3);

               if (m_strItemId.StartsWith("repPlugIn"))
               {
                   filterSpecial = filterFramework.GetDefaultFilter();
               }
               else if (m_strItemId.StartsWith("filter"))
               {
                   filterSpecial = filterFramework.FindFilter(m_strItemId);
               }

               //special hardcode for comparisons
               bool compareOpen = false;
               // A filter with a compare opens only the compare wizard. compareOpen then skips the
               // profile wizard.
               if (ReportParamsClass.FilterHasCompare(filterSpecial))
               {
                   compareOpen = true;
                   this.SpecialWizardOpened = true;
                   ctrl = AppCtrl;
                   Thread workerCompareThread = new Thread(new ThreadStart(WorkerCompareSpecialThread));
                   workerCompareThread.IsBackground = false;
                   workerCompareThread.Start();
                   // DoEvents keeps this thread's messages flowing while the wizard thread waits
                   // in Invoke. The loop exits when openSpecialWizard clears the flag, and
                   // Sleep(1) keeps it from spinning flat out.
                   while (this.SpecialWizardOpened)
                   {
                       System.Windows.Forms.Application.DoEvents();
                       Thread.Sleep(1);
                   }
                   if (dlgRes != DialogResult.OK)
                   {
                       return null;
                   }
               }

               if (!compareOpen)
               {
                   string profileTarget = null;
                   profileTarget = ReportParamsClass.GetProfileTargetSelection(filterSpecial);
                   if (profileTarget != null && profileTarget.Length != 0)
                   {
                       this.SpecialWizardOpened = true;
                       ctrl = AppCtrl;
                       Thread workerSpecialThread = new Thread(new ThreadStart(WorkerProfileSpecialThread));
                       workerSpecialThread.IsBackground = false;
                       workerSpecialThread.Start();
                       while (this.SpecialWizardOpened)
                       {
                           System.Windows.Forms.Application.DoEvents();
                           Thread.Sleep(1);
                       }
                       if (dlgRes != DialogResult.OK)
                       {
                           return null;
                       }
                   }
               }

               if (sRunCondition == "LNSS_CustomDate")
               {
                   this.SpecialWizardOpened = true;
                   ctrl = AppCtrl;
                   Thread workerSpecialThread = new Thread(new ThreadStart(WorkerDateSpecialThread));
                   workerSpecialThread.IsBackground = false;
                   workerSpecialThread.Start();
                   while (this.SpecialWizardOpened)
                   {
                       System.Windows.Forms.Application.DoEvents();
                       Thread.Sleep(1);
                   }
               }
               // A custom-date run is abandoned when the date wizard did not return OK. Other
               // conditions never open the date wizard.
               if (sRunCondition == "LNSS_CustomDate" && dlgRes != DialogResult.OK)
               {
                   return null;
               }


               string[] saParams = {null, null, null, null};

               // Falls back to [Scans].[CreatedOn] when the default filter names no alternative
               // date field, so the 7-day, 30-day and custom-date conditions always have a column.
               string scanAlternativeDateField = filterFramework.GetDefaultFilter().GetProperty("alternativeDateField", false);
               if (scanAlternativeDateField == null || scanAlternativeDateField.Trim().Length == 0)
                   scanAlternativeDateField = "[Scans].[CreatedOn]";
               string[] saConds = new string[2];

               // Any other run condition, such as Custom, leaves the date condition null, so only
               // the profile condition applies.
               switch (sRunCondition)
               {
                   case "LNSS7_LastScan":
                       saConds[0] = ReportParamsClass.GetLastScanSelection(sConnectionString);
                       break;
                   case "LNSS7_Last7Days":
                       saConds[0] = ReportParamsClass.GetLastDaysSelection(true, sDatabaseType, scanAlternativeDateField);
                       break;
                   case "LNSS7_Last30Days":
                       saConds[0] = ReportParamsClass.GetLastDaysSelection(false, sDatabaseType, scanAlternativeDateField);
                       break;
                   case "LNSS_CustomDate":
                       saConds[0] = ReportParamsClass.GetCustomDateSelection(filterSpecial, scanAlternativeDateField, sDatabaseType);
                       break;
               }

               saConds[1] = ReportParamsClass.GetProfileTargetSelection(filterSpecial);

               // Joins the non-empty conditions with AND. For example, date X and profile Y give
               // "X AND Y", only Y gives "Y", and neither leaves null, which GetSqlString treats
               // as no filter.
               string sWhereCondition = null;
               //combine the 2 conditions
               for (int i = 0; i < saConds.Length; i++)
               {
                   if (sWhereCondition != null)
                   {
                       if (saConds[i] != null && saConds[i].Length > 0)
                           sWhereCondition = sWhereCondition + " AND " + saConds[i];
                   }
                   else
                   {
                       if (saConds[i] != null && saConds[i].Length > 0)
                           sWhereCondition = saConds[i];
                   }
               }

               saParams[0] = sWhereCondition;

               //sorting condition (this will come from the schedule wizzard interface)
               string sorting = GetSortConditionString(filterFramework.GetDefaultFilter());
               // A blank sort string is dropped, leaving index 1 null so GetSqlString leaves the
               // sort token alone.
               if (sorting != null && sorting.Trim().Length != 0)
                   saParams[1] = sorting;

                #region for compare
                // The day count given to the compare helper is 7 or 30 for those ranges, and 0 for
                // every other condition.
                string compare = "";
                if (sRunCondition == "LNSS7_Last7Days")
                    compare = ReportParamsClass.GetCompareSelection(filterSpecial, false, 7, sDatabaseType);
                else if (sRunCondition == "LNSS7_Last30Days")
                    compare = ReportParamsClass.GetCompareSelection(filterSpecial, false, 30, sDatabaseType);
                else
                    compare = ReportParamsClass.GetCompareSelection(filterSpecial, false, 0, sDatabaseType);

                saParams[2] = compare;

                // ReportParamsClass.LastComparesId is read after the compare text is built. A
                // value above 0 becomes, for example, "WHERE [Compares].[ComparesId]>42 ". Zero or
                // less leaves index 3 null, and GetSqlString then clears the token.
                int ComparesIdStart = ReportParamsClass.LastComparesId;
                if (ComparesIdStart > 0)
                    saParams[3] = "WHERE [Compares].[ComparesId]>" + ComparesIdStart.ToString() + " ";
                #endregion
                return saParams;
                #endregion for special selection
           }

           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
               return null;
           }
       }

       #endregion

       #region Special Function for deleting custom report ID's with mutex
       /// <summary>
       /// Same two-phase shape as WorkerThread. It takes the named mutex behind the progress
       /// dialog, removes every schedule whose parentID is this custom report from the
       /// scheduled-reports XML, saves it and tells the ScheduledReport node to refresh. It then
       /// releases the mutex and only afterwards deletes the filter from the data XML, the tree and
       /// the favourites.
       /// </summary>
       private void DeleteReportThread()
       {
           ProgressDialog.IProgressCallback dlg = m_LoadReportDialog;
           dlg.SetText(Strings.GetString("IDS_SYNCH"));
           try
           {
               //Add code to wait for mutex
               GFILog.LogEntry(GFILogType.Message, "Attempting to create mutex.");

               // Without the mutex the thread returns after the finally closes the dialog, so
               // nothing is deleted.
               if (mut.createMutex(false, "Global\\My.Mutex.Test") != 1)
               {
                   GFILog.LogEntry(GFILogType.Message, "Error or locked mutex");
                   return;
               }

               for (int i = 0; i < 20; i++)
               {
                   dlg.Increment(5);
                   if (mut.waitMutex(500, false))
                   {
                       havingMutex = true;
                       dlg.StepTo(100);
                       Thread.Sleep(50);
                       break;
                   }
               }
               if (!havingMutex)
               {
                   //signal that the thread is aborting and ask wizard form to close
                   GFILog.LogEntry(GFILogType.Message, "Aborting synchronization process ...");
                   dlg.End();
                   dlgRes = DialogResult.Abort;
                   ctrl.Invoke(OnDelegateWizardForcedToClose);
                   return;
               }
               GFILog.LogEntry(GFILogType.Message, "Having mutex.");
               dlg.StepTo(100);
               dlg.End();
               havingMutex = true;
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.ToString());
           }
           finally
           {
               if (dlg != null)
                   dlg.End();
               m_LoadReportDialog.Close();
           }
           try
           {
               reporterCRMI.Framework crmi = new reporterCRMI.Framework();
               crmi.SetXMLFileName(m_sDataFile);

               FilterFramework filterFramework = crmi.LNSSData;
               filterFramework.MoveToTool(m_strItemId);

               reporterCRMI.Framework crmiSchedule = new reporterCRMI.Framework();
               crmiSchedule.SetXMLFileName(reporterCRMI.Config.ScheduledReportsFile);

               ScheduleSettings scheduleSettings = crmiSchedule.ScheduleReports;
               string parentID = "";

               // After a removal, the cursor is re-read with GetCurrentReport instead of moved on
               // with MoveNextReport. Only non-matching schedules advance it, so consecutive
               // matching schedules are each examined.
               bool foundOne = scheduleSettings.MoveFirstReport();

               string reportDescription = scheduleSettings.GetProperty("description");
               while (foundOne)
               {
                   parentID = scheduleSettings.GetProperty("parentID");

                   if (parentID == m_strItemId)
                   {
                       GFILog.LogEntry(GFILogType.Message, "Found scheduled report with id=" + scheduleSettings.GetProperty("id") + " having its parent report the current custom report with id=" + m_strItemId + ". Deleting scheduled report with id=" + scheduleSettings.GetProperty("id"));
                       scheduleSettings.RemoveReport(scheduleSettings.GetProperty("id"));
                       foundOne = scheduleSettings.GetCurrentReport();
                   }
                   else
                   {
                       foundOne = scheduleSettings.MoveNextReport();
                   }
               }

               // The schedule file is saved even when nothing matched.
               scheduleSettings.SaveConfigFile(reporterCRMI.Config.ScheduledReportsFile);
               GFILog.LogEntry(GFILogType.Message, "Scheduler xml file saved.");
               _Framework.SendRequest(this, "ScheduledReport", "RefreshScheduledList", false, m_sMainPluginId);
               //release mutex
               try
               {
                   // The mutex is released as soon as the schedule file is saved, so removing the
                   // filter, the node and the favourite runs without it.
                   if (havingMutex)
                   {
                       mut.releaseMutex();
                       havingMutex = false;
                       GFILog.LogEntry(GFILogType.Message, "Released the mutex.");
                   }
               }
               catch (Exception ex)
               {
                   GfiLogging.GFILog.LogEntry(GFILogType.Error, "An exception occurred. " + ex.Message);
               }
               filterFramework.RemoveFilter(m_strItemId);
               filterFramework.SaveFilters(m_sDataFile);

               // The id is copied before DeleteNode, so the same value is used for the
               // generated-plugin table and for the favourite removal.
               string strBeingDeleted = m_strItemId;
               _Framework.DeleteNode(m_strItemId);

               // The id is dropped from the base class's generated report table when present. The
               // host is then asked to remove the fav-prefixed favourite node, whether or not one
               // exists.
               if (m_hGeneratedReportPlugins.Contains(strBeingDeleted))
                   m_hGeneratedReportPlugins.Remove(strBeingDeleted);

               _Framework.SendRequest(this, "MainApp", "RemoveFavoriteReport", false, "fav" + strBeingDeleted, m_sMainPluginId);
           }
           catch (Exception ex)
           {
               GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.ToString());
           }
           finally
           {
               // Final release point. Normally the early release above has already cleared
               // havingMutex, so this matters only when an exception occurs before it.
               try
               {
                   //Release mutex signalling that we are ready with the file!
                   if (havingMutex)
                   {
                       mut.releaseMutex();
                       havingMutex = false;
                       GFILog.LogEntry(GFILogType.Message, "Released the mutex.");
                   }
               }
               catch (Exception ex)
               {
                   GfiLogging.GFILog.LogEntry(GFILogType.Error, "An exception occurred. " + ex.Message);
               }
           }
       }
       #endregion
   }
}
