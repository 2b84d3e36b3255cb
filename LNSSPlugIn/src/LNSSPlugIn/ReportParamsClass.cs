using System;
using System.Windows.Forms;
using System.Collections;
using System.Globalization;

using GfiLogging;
using AppPlugin;
using ADODB;
using reporterCRMI;
using Reporter.CustomReports;

#pragma warning disable 618
namespace LNSSPlugIn
{
	/// <summary>
	/// Implements IEntityPlugin without any UI of its own: the control is null, the label is empty,
	/// and the save, load and message members do nothing. Callers use the public
	/// GetParametersValues and GetDataParam overloads and the static selection helpers.
	/// </summary>
	public class ReportParamsClass:IEntityPlugin
	{
		/// <summary>
		/// Compared with the database type string returned by GetDatabaseType or passed in as
		/// sDatabaseType. Only an exact match with _MsAccessId selects the int()/datepart dialect;
		/// every other value gets the floor(cast(... as float)) dialect with the two-day shift.
		/// </summary>
		private const string _MsAccessId="DB_MSACCESS";
		private const string _MsSQLServerId="DB_MSSQLSERVER";
		/// <summary>
		/// Supplies the paths used here: the connection string file for the inner scan database,
		/// the module strings file for sort-field names, and the filter queries file for query
		/// templates.
		/// </summary>
		PluginConfig pluginCfg;
		/// <summary>
		/// Used only by MessageThread. It is switched to the "LoadReport" module before each
		/// warning, so other code may leave it on any module.
		/// </summary>
		private ResStrings m_resStrings;
		/// <summary>
		/// Static, so it is shared by every instance. It holds the highest ComparesId found before
		/// the latest comparison run, and it stays -1 until GenerateCompares or
		/// GenerateComparesScheduled runs. It also becomes -1 when the Compares table is empty.
		/// </summary>
		private static int lastComparesId=-1;
		
		public	ReportParamsClass(PluginConfig pc, ResStrings resStrings)
		{		
			pluginCfg=pc;
			m_resStrings=resStrings;
			// Validators such as GetTabGeneralProfileParam and GetTabScanSelectionDataParam set
			// missingType and a missing* value, then pass this event to AppPlugIn.AppCtrl.Invoke.
			// Invoke runs the delegate on the thread that owns the control, so MessageThread shows
			// its MessageBox from the UI thread.
			OnDelegateShowMessageBox+=new myDelegate(MessageThread);
		}
		#region IEntityPlugin Members

		/// <summary>
		/// Null tells the host that this plugin has no control to place in a tab.
		/// </summary>
		System.Windows.Forms.UserControl IEntityPlugin.PluginControl
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// An empty label; this plugin adds no caption of its own.
		/// </summary>
		public string GetLabel()
		{
			return "";
		}

		#endregion

		#region util
		/// <summary>
		/// gets the created date of the last scan, no log is made for this.
		/// </summary>
		/// <returns>the date or empty if not found</returns>
		private string GetDateTimeOfLastScan()
		{
			//Get InnerSQLConnectionString from LNSSConnectString file
			PluginSettings pSettings = new PluginSettings(null, pluginCfg.ConnectionStringFile);
			// The inner connection string comes from the file named in pluginCfg, not from the
			// host application. A blank value is logged and yields "", so the date rows of the
			// parameter array get an empty string instead of a date.
			string sInnerSqlConnectString = pSettings.ConnectionString;
			//if inner string is empty
			if(sInnerSqlConnectString.Trim().Length ==0)
			{
				GfiLogging.GFILog.LogEntry(GFILogType.Informational, "InnerSqlConncetionString is empty");
				return "";
			}

			// Stays "" when the query finds no row or fails, and callers treat "" as "no last
			// scan".
			string createdOn="";
			// get the dateTime of the last scan
			try
			{
				ADODB.ConnectionClass conn = new ADODB.ConnectionClass();
				conn.Open(sInnerSqlConnectString , "" , "" , 0 );
				ADODB.Recordset rs = new Recordset();
				// Sorting by CreatedOn in descending order puts the newest scan in the first row,
				// so reading only that row gives the latest scan's creation time.
				rs.Open("Select * From Scans ORDER By [CreatedOn] Desc", conn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
				rs.MoveFirst();
				if(!rs.EOF)
					createdOn= rs.Fields["CreatedOn"].Value.ToString();
				else
					createdOn="";
				rs.Close();
				conn.Close();
				// DateTime.Parse is used only as a check and its result is thrown away. A value
				// that cannot be parsed under the current culture makes the method return "", so
				// GetScanDateLimit and the parameter array never receive text they cannot parse
				// back.
				if(createdOn!=null && createdOn.Length>0)
				{
					try
					{
						DateTime.Parse(createdOn);
					}
					catch(FormatException)
					{
						return "";
					}
				}
			}
			catch(Exception ex)//eat-me
			{
				// Any ADO failure is logged and swallowed. The method then returns whatever
				// createdOn held when the failure occurred, which is "" if the failure came before
				// the field was read.
				GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
			}

			// The returned text is CreatedOn formatted by the current culture, and it is placed
			// as-is into the CP_DateFrom and CP_DateTo rows.
			return createdOn;;
		}
		/// <summary>
		/// Same lookup as GetDateTimeOfLastScan, but for one named session instead of the newest
		/// one. It returns the session's CreatedOn text, or "" when the connection string is blank,
		/// the session is unknown, the value cannot be parsed, or the query fails.
		/// </summary>
		private string GetScanCreatedOn(string scanSession)
		{
			//Get InnerSQLConnectionString from LNSSConnectString file
			PluginSettings pSettings = new PluginSettings(null, pluginCfg.ConnectionStringFile);
			string sInnerSqlConnectString = pSettings.ConnectionString;
		
			if(sInnerSqlConnectString.Trim().Length ==0)
			{
				GfiLogging.GFILog.LogEntry(GFILogType.Informational, "InnerSqlConncetionString is empty");
				return "";
			}
			string createdOn="";
			// get the dateTime of the last scan
			try
			{
				ADODB.ConnectionClass conn = new ADODB.ConnectionClass();
				conn.Open(sInnerSqlConnectString , "" , "" , 0 );
				ADODB.Recordset rs = new Recordset();
				// The session is compared as a quoted string literal. Format4Sql doubles any
				// single quote, so a value such as it's becomes 'it''s' and stays inside the
				// literal.
				rs.Open("Select * From [Scans] WHERE [Scans].[Session]='"+Format4Sql(scanSession)+"'", conn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
				rs.MoveFirst();
				if(!rs.EOF)
					createdOn= rs.Fields["CreatedOn"].Value.ToString();
				else
					createdOn="";
				rs.Close();
				conn.Close();
				if(createdOn!=null && createdOn.Length>0)
				{
					try
					{
						DateTime.Parse(createdOn);
					}
					catch(FormatException)
					{
						return "";
					}
				}
			}
			catch(Exception ex)//eat-me
			{
				GfiLogging.GFILog.LogEntry(GFILogType.Error, ex.Message);
			}

			return createdOn;
		}
		/// <summary>
		/// Takes a comma-separated session list and returns the earliest (getMin true) or latest
		/// CreatedOn among those sessions, as text. Each call queries every session again, and
		/// GetParametersValues calls it once for each limit, so every session is looked up twice.
		/// </summary>
		private string GetScanDateLimit(string scanSession, bool getMin)
		{
			// Split keeps surrounding spaces, so an entry such as " 7" is passed to
			// GetScanCreatedOn with its space.
			string []scanSessions=scanSession.Split(',');
			string to_return="";
			DateTime[]dateCreatedOn=new DateTime[scanSessions.Length];
			//Gets the createdOn dates
			for (int i=0; i< scanSessions.Length; i++)
			{
				string att=GetScanCreatedOn(scanSessions[i]);
				GFILog.LogEntry(GFILogType.Informational, "+++++++++++++++++++ : "+att);
				// A session without a date gets a sentinel that can never win: MaxValue when
				// looking for the minimum, MinValue when looking for the maximum. Example: for
				// "3,9" with only session 9 dated, both the min and the max come out as session
				// 9's date.
				dateCreatedOn[i]=att.Length>0 ? DateTime.Parse(att) : (getMin ? DateTime.MaxValue : DateTime.MinValue);
				GFILog.LogEntry(GFILogType.Informational, "createdOn[{0}] = {1}", i, dateCreatedOn[i].ToString());
			}
                
			//finding the limit

			//MIN
            if(getMin)
			{
				// Starting from MaxValue means any real date is smaller. If every entry still
				// holds the sentinel, no session had a date and the result stays "".
				DateTime min=DateTime.MaxValue;
				foreach (DateTime curr in dateCreatedOn)
					if ( curr< min)
						min=curr;
				if(min!=DateTime.MaxValue)
					to_return=min.ToString();
			}
			else //MAX
			{
				// This mirrors the minimum search: MinValue is the start, and a result still equal
				// to it means no dated session was found.
				DateTime max=DateTime.MinValue;
				foreach (DateTime curr in dateCreatedOn)
					if ( curr> max)
						max=curr;
				if(max!=DateTime.MinValue)
					to_return=max.ToString();
			}
			return to_return;
		}
		#endregion
		#region PARAMETERS

		#region GetParametersValues

		/// <summary>
		/// Builds the report's parameter array from an interactive Filter. The row indices are
		/// fixed: 0 title, 1 description, 2 filter text, 3 date from, 4 date to, 5 generated by, 6
		/// show cover page, 7 sort, 8 last-scan flag, 9 top count. It returns null when the period
		/// type or relative value cannot be parsed, and it throws when useLastScan holds
		/// non-boolean text.
		/// </summary>
		public string[,] GetParametersValues(Filter filter, string runCondition)
		{
			GFILog.LogEntry(GFILogType.Informational, "Loading parameters. runCondition = {0}", runCondition);
			// Exactly ten rows; the logging loop at the end and the scheduled overload both rely
			// on this size.
			string[,] arrParams= new string[10,2];
			// The en-US culture with user overrides disabled makes the stored OLE Automation
			// numbers parse with a dot decimal separator on any machine locale.
			CultureInfo ci=new CultureInfo("en-US",false);

            // Defaults to 20. Only a non-blank topCount from the general tab replaces it, and the
            // value is passed on as text without a numeric check.
            arrParams[9,0]="Pm-TopCount";
			arrParams[9,1]="20";
   
			// SelectTab decides which tab the following GetProperty calls read from, so each group
			// of reads below must follow the matching SelectTab.
			filter.SelectTab("tabGeneral");
			string czem=filter.GetProperty("topCount",true);
			if (czem!= null && czem.Trim().Length>0)
				arrParams[9,1]= czem;

			filter.SelectTab("tabGeneral");
			string title="";
			title = filter.GetProperty("reportTitle", true);
			arrParams[0,0] = "CP_RepTitle";
			arrParams[0,1] = filter.GetProperty("reportTitle", true);

			arrParams[1,0] = "CP_RepDescription";
			arrParams[1,1] = filter.GetProperty("description", false);;
	
			//Get the report filters description for the cover page
			string strQuery = "";
			// Builds readable filter text for the cover page from each filter query, in this
			// order: optional operator, one "( " per left bracket, then name, condition and the
			// property read with an empty name, then one " )" per right bracket. Example: operator
			// AND, lbracket 1 and parts OS/equals/XP give " AND ( OS equals XP".
			bool more=filter.MoveFirstQuery();
			bool and=false;
			int lBraces=0,rBraces=0;
			if (more && strQuery!="") {strQuery+=" and (";and=true;}
			while (more)
			{
				try
				{
					// An empty bracket property means zero. A non-numeric one is logged, and the
					// counts left from the previous query (zero for the first query) are used
					// instead.
					if (filter.GetQueryProperty("lbracket")=="")lBraces=0;
					else lBraces=int.Parse(filter.GetQueryProperty("lbracket"));
					if (filter.GetQueryProperty("rbracket")=="")rBraces=0;
					else rBraces=int.Parse(filter.GetQueryProperty("rbracket"));
				}
				catch(Exception e)
				{
					GFILog.LogEntry(GFILogType.Error, e.ToString());
				}
			
                // The operator is written before the opening brackets, so a grouped clause reads
                // "AND ( ..." and not "( AND ...".
                if (filter.GetQueryProperty("operator").Length>0)
                    strQuery+=" "+filter.GetQueryProperty("operator")+" "; 
                if(lBraces>0)
				{
					for(int i=0;i<lBraces;i++)strQuery+="( ";
				}
				strQuery+=filter.GetQueryProperty("name")+" "+
							filter.GetQueryProperty("stringcondition")+" "+
							filter.GetQueryProperty("");
				if(rBraces>0)
				{
					for(int i=0;i<rBraces;i++)strQuery+=" )";
				}
                more=filter.MoveNextQuery();
			}
			if (and) {strQuery+=" )";}
			arrParams[2,0]="CP_RepFilters";
			arrParams[2,1]=strQuery;
			
			// Rows 3, 4 and 8 are named before the switch, so they carry their names even when no
			// case below fills in a value.
			arrParams[3,0]="CP_DateFrom";
			arrParams[4,0]="CP_DateTo";
			arrParams[8,0]="CP_LastScan";
			// The run condition picks where the date range comes from. The fixed conditions use
			// the clock, the two custom labels read the compare, period and scan-selection tabs,
			// and any other value leaves rows 3, 4 and 8 without values.
			switch (runCondition)
			{
				case "LNSS7_LastScan":
					//Last Scan
					arrParams[3,1]=GetDateTimeOfLastScan();
					// Both ends are the newest scan's CreatedOn, so the range shrinks to that
					// single scan. CP_LastScan "True" marks this case for the report.
					arrParams[4,1]=GetDateTimeOfLastScan();
					arrParams[8,1]="True";
					break;
				case "LNSS7_Last7Days":
					//Last 7 days
					DateTime from7=new DateTime(DateTime.Now.Year
						,DateTime.Now.Month
						,DateTime.Now.Day
						,0,0,0);
					// The range starts at today's midnight moved back six days and ends at
					// 23:59:59 today, so it covers seven calendar days including today. Example:
					// on the 10th it runs from the 4th at 00:00:00 to the 10th at 23:59:59.
					from7=from7.AddDays(-6);
					DateTime to7=new DateTime(DateTime.Now.Year
						,DateTime.Now.Month
						,DateTime.Now.Day
						,23,59,59);
					arrParams[3,1]=from7.ToString();
					arrParams[4,1]=to7.ToString();
					arrParams[8,1]="False";
					break;
				case "LNSS7_Last30Days":
					//Last 30 days
					DateTime from30=new DateTime(DateTime.Now.Year
						,DateTime.Now.Month
						,DateTime.Now.Day
						,0,0,0);
					// Moving back twenty-nine days gives thirty calendar days including today.
					// Example: on the 30th the range starts on the 1st at 00:00:00.
					from30=from30.AddDays(-29);
					DateTime to30=new DateTime(DateTime.Now.Year
						,DateTime.Now.Month
						,DateTime.Now.Day
						,23,59,59);
					arrParams[3,1]=from30.ToString();
					arrParams[4,1]=to30.ToString();
					arrParams[8,1]="False";
					break;
				// Both custom labels share this branch, which reads the filter's own tabs to find
				// the dates.
				case "LNSS_CustomDate":
				case "Custom":
					//Custom
					GFILog.LogEntry(GFILogType.Informational,"Custom Run Condition");
					// A filter whose compare tab has both a non-blank target and a non-blank
					// profile is treated as a comparison filter. Its dates come from the compare
					// tab's rangeFirst and rangeLast, not from the period tab.
					filter.SelectTab("tabCompare");
					string target= filter.GetProperty("target", true);
					string profile= filter.GetProperty("profile", true);

					//if they have both target and profile, they are filters on a compare section
					if (target!=null && target.Trim().Length!=0 && profile!=null && profile.Trim().Length!=0)
					{
						//it is filter on a compare section but we can't set the value from
						try
						{
							// The stored values are OLE Automation dates: the whole part counts
							// days and the fraction is the time of day. So 0.5 past a day number
							// is noon of that day. They are parsed with ci so the decimal point is
							// read the same on every locale.
							DateTime valueFrom=DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("rangeFirst",true),ci));
							DateTime valueTo=DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("rangeLast",true),ci));
							arrParams[3,0]="CP_DateFrom";
							arrParams[3,1]=valueFrom.ToString();
							arrParams[4,0]="CP_DateTo";
							arrParams[4,1]=valueTo.ToString();
						}
						catch (Exception ex)//just watch - can be one of the various profileness filters
						{
							// A missing or non-numeric range falls back to the current moment for
							// both ends, which gives a zero-length range at run time.
							GFILog.LogEntry(GFILogType.Warning, "Unable to convert from OADate, using default values.");
							//we consider that only profile and target filters
							//are selected => no date selection => use defaults
							arrParams[3,0]="CP_DateFrom";
							arrParams[3,1]=DateTime.Now.ToString();
							arrParams[4,0]="CP_DateTo";
							arrParams[4,1]=DateTime.Now.ToString();
						}
					}
					else //it is a standard filter, using the tabPeriod
					{
						//now suppose it is a filter on period
						filter.SelectTab("tabPeriod");
						// A non-numeric selectedType ends the method with null, so the caller
						// receives no parameter array at all, not a partly filled one.
						int whichSelected=0;
						try
						{
							whichSelected=Convert.ToInt32(filter.GetProperty("selectedType",true));
						}
						catch(Exception ex)//custom compare for example
						{
							return null;
						}
						//acordingly to period type
						switch(whichSelected)
						{
							// A relative period is counted from the current local date. A
							// relativeVal outside 0 to 4 matches no case and leaves rows 3, 4 and
							// 8 without values.
							case 0: //relative period
								int tempyear=DateTime.Now.Year;
								int tempmonth=DateTime.Now.Month;
								int tempday=DateTime.Now.Day;
								int relativeVal=0;
								try
								{
									relativeVal=int.Parse(filter.GetProperty("relativeVal",true));
								}
								catch(Exception ex)//custom compare for example
								{
									return null;
								}
								// An unparseable relativeVal returns null just above, so only
								// numeric values get here.
								switch(relativeVal)
								{
									case 0://maziros sunxronismoy
										// Today only, from 00:00:00 to 23:59:59.
										DateTime datefromcase0=new DateTime(tempyear,tempmonth,tempday,0,0,0);
										DateTime datetocase0=new DateTime(tempyear,tempmonth,tempday,23,59,59);
										arrParams[3,1]=datefromcase0.ToString();
										arrParams[4,1]=datetocase0.ToString();
										arrParams[8,1]="False";
										break;
									case 1://xtes
										// Both ends move back one day, giving the whole of
										// yesterday from 00:00:00 to 23:59:59.
										DateTime datefromcase1=new DateTime(tempyear,tempmonth,tempday,0,0,0);
										datefromcase1=datefromcase1.AddDays(-1);
										DateTime datetocase1=new DateTime(tempyear,tempmonth,tempday,23,59,59);
										datetocase1=datetocase1.AddDays(-1);
										arrParams[3,1]=datefromcase1.ToString();
										arrParams[4,1]=datetocase1.ToString();
										arrParams[8,1]="False";
										break;
									case 2://last 7 days
										// Same seven-day window as the fixed seven-day run
										// condition above: six days back at midnight up to the end
										// of today.
										DateTime datefromcase2=new DateTime(tempyear,tempmonth,tempday,0,0,0);
										datefromcase2=datefromcase2.AddDays(-6);
										DateTime datetocase2=new DateTime(tempyear,tempmonth,tempday,23,59,59);
										arrParams[3,1]=datefromcase2.ToString();
										arrParams[4,1]=datetocase2.ToString();
										arrParams[8,1]="False";
										break;
									case 3://this month
										// Runs from the first of the current month at midnight to
										// the end of today, so it is a month-to-date range.
										// Example: on the 17th it covers the 1st to the 17th.
										DateTime datefromcase3=new DateTime(tempyear,tempmonth,1,0,0,0);
										DateTime datetocase3=new DateTime(tempyear,tempmonth,tempday,23,59,59);
										arrParams[3,1]=datefromcase3.ToString();
										arrParams[4,1]=datetocase3.ToString();
										arrParams[8,1]="False";
										break;
									case 4://last month
										GFILog.LogEntry(GFILogType.Informational, "-----> tempyear = {0}; tempmonth = {1}", tempyear, tempmonth);
										// The first of this month minus one month is the first of
										// the previous month, and the first of this month minus
										// one second is the previous month's last second.
										// AddMonths also rolls the year back, so in the first
										// month the range covers the twelfth month of the prior
										// year.
										DateTime datefromcase4=new DateTime(tempyear,tempmonth,1,0,0,0);
										datefromcase4=datefromcase4.AddMonths(-1);
										DateTime datetocase4=new DateTime(tempyear,tempmonth,1,0,0,0);
										datetocase4=datetocase4.AddSeconds(-1);
										arrParams[3,1]=datefromcase4.ToString();
										arrParams[4,1]=datetocase4.ToString();

										arrParams[8,1]="False";
										break;
								}
							break;
							case 1: //single day
								//get the date from the day datefield and use it for both
								try
								{
									// .Date drops the time of day. Adding 86399 seconds (one day
									// less one second) to the same date gives 23:59:59, so one
									// stored day becomes a full-day range.
									DateTime dateselectedcase1_df=DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("dayDate",true),ci)).Date;
									DateTime dateselectedcase1_dt=DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("dayDate",true),ci)).Date.AddSeconds(86399);
									arrParams[3,1]=dateselectedcase1_df.ToString();
									arrParams[4,1]=dateselectedcase1_dt.ToString();
								}
								catch (Exception ex)
								{
									GFILog.LogEntry(GFILogType.Warning, "Unable to convert from OADate, using default values.");
									//we consider that only profile and target filters
									//are selected => no date selection => use defaults
									DateTime dateselectedcase1_df=DateTime.Now.Date;
									DateTime dateselectedcase1_dt=DateTime.Now.Date.AddSeconds(86399);
									arrParams[3,1]=dateselectedcase1_df.ToString();
									arrParams[4,1]=dateselectedcase1_dt.ToString();
								}
								arrParams[8,1]="False";
								break;
							case 2: //calendar month
								//get the year & mouth and calculate all the days from the month in that year
								try
								{
									// The stored month is zero-based, so adding one turns 0 into
									// the first month. DaysInMonth then gives the last day, e.g.
									// month index 1 in year 2000 gives the second month with 29
									// days. A value that makes the month 13 throws and falls back
									// to today.
									int yearselectedcase2=int.Parse(filter.GetProperty("monthYear",true));
									int montselectedcase2=int.Parse(filter.GetProperty("monthMonth",true))+1;
									DateTime datefromcase2_df=new DateTime(yearselectedcase2
										,montselectedcase2
										,1,0,0,0);
									//the last second of the month
									DateTime datefromcase2_dt=new DateTime(yearselectedcase2
										,montselectedcase2
										,DateTime.DaysInMonth(yearselectedcase2,montselectedcase2),23,59,59);

									arrParams[3,1]=datefromcase2_df.ToString();
									arrParams[4,1]=datefromcase2_dt.ToString();
								}
								catch (Exception ex)
								{
									GFILog.LogEntry(GFILogType.Warning, "Unable to convert from OADate, using default values.");
									//we consider that only profile and target filters
									//are selected => no date selection => use defaults
									DateTime dateselecteddfc2_df=DateTime.Now.Date;
									DateTime dateselecteddfc2_dt=DateTime.Now.Date.AddSeconds(86399);
									arrParams[3,1]=dateselecteddfc2_df.ToString();
									arrParams[4,1]=dateselecteddfc2_dt.ToString();
								}
								arrParams[8,1]="False";
								break;
							case 3: //range of dates
								//get the from calendar and make 00:00:00 and the to and make 23:59:59
								try
								{
									GFILog.LogEntry(GFILogType.Informational, "-----------> TODO : remove this logs ");
									// Both ends are used exactly as stored, time of day included.
									// This case applies no rounding to midnight or 23:59:59.
									DateTime valueFrom=DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("rangeFirst",true),ci));
									DateTime valueTo=DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("rangeLast",true),ci));
									GFILog.LogEntry(GFILogType.Informational, filter.GetProperty("rangeFirst",true));
									GFILog.LogEntry(GFILogType.Informational, filter.GetProperty("rangeLast",true));
									GFILog.LogEntry(GFILogType.Informational, "-----------> until here ");
									arrParams[3,1]=valueFrom.ToString();
									arrParams[4,1]=valueTo.ToString();
								}
								catch (Exception ex)
								{
									GFILog.LogEntry(GFILogType.Warning, "Unable to convert from OADate, using default values.");
									//we consider that only profile and target filters
									//are selected => no date selection => use defaults
									DateTime dfc3_df=DateTime.Now;
									DateTime dfc3_tf=DateTime.Now;
									arrParams[3,1]=dfc3_df.ToString();
									arrParams[4,1]=dfc3_tf.ToString();
								}
								arrParams[8,1]="False";
								break;
							// Scan-based period: the dates come from stored scans, not from the
							// clock.
							case 4: //last scan
								filter.SelectTab("tabScanSelection");
								// Boolean.Parse accepts only "True"/"False" in any letter case,
								// with surrounding spaces allowed. Any other non-blank text
								// throws, and nothing in this method catches it.
								string uselastscancase4=filter.GetProperty("useLastScan",true);
								if (uselastscancase4!=null && uselastscancase4.Trim().Length!=0 && Boolean.Parse(uselastscancase4))
								{
									arrParams[3,1]=GetDateTimeOfLastScan();
									arrParams[4,1]=GetDateTimeOfLastScan();
									arrParams[8,1]="True";
									GFILog.LogEntry(GFILogType.Informational, "useLastScan = {0}",arrParams[3,1]);
									// This break leaves the period switch early, so an explicit
									// scanSession list is ignored whenever useLastScan is true.
									break;
								}
								// With an explicit list the range runs from the earliest to the
								// latest CreatedOn of the chosen sessions, and CP_LastScan is
								// "False". A blank list leaves rows 3, 4 and 8 without values.
								string selectedScanscase4=filter.GetProperty("scanSession", true);
								if(selectedScanscase4!=null && selectedScanscase4.Trim().Length !=0)
								{
									arrParams[3,1]=GetScanDateLimit(selectedScanscase4, true);
									arrParams[4,1]=GetScanDateLimit(selectedScanscase4, false);
									arrParams[8,1]="False";
									GFILog.LogEntry(GFILogType.Informational, "min = {0}; max = {1}", arrParams[3,1], arrParams[4,1]);
								}
								break;
						} //switch for the period type
					}					
					break; //case "Custom"

				default:
					break;
			} //sitch runCondition

			//Generated By
			arrParams[5,0]="CP_GeneratedBy";
			// The name of the account running the process, not a name stored in the filter.
			arrParams[5,1]=Environment.UserName;
			//Show Cover Page
			arrParams[6,0]="ShowCoverPage";
			arrParams[6,1]=filter.GetProperty("showCoverPage", false);

			//Get Sorting Options
			//--------------------------
			//Retrieve sort options from the tabGeneral
			//--------------------------
			filter.SelectTab("tabGeneral");
			// The sort keys are resource keys. They are turned into display names through the
			// SortFieldsName module and combined as "Outer - Direction, Inner - Direction".
			// Example: keys mapped to Host/Ascending and Port/Descending give "Host - Ascending,
			// Port - Descending".
			string ssortfield=filter.GetProperty("selectedSortField",true);
			string csortdirection=filter.GetProperty("sortDirection",true);
			string ssortfieldinner=filter.GetProperty("innerSelectedSortField",true);
			string csortdirectioninner=filter.GetProperty("innerSortDirection",true);

			// A separate ResStrings instance, so switching it to SortFieldsName does not change
			// the module held by m_resStrings.
			ResStrings mresString=new ResStrings(pluginCfg.ModuleStringsFile);
			mresString.SetModule("SortFieldsName");
	
			string sortfield="";
			if(ssortfield!=null && ssortfield.Trim().Length>0)
				sortfield=mresString.GetString(ssortfield);

			string sortfieldinner="";
			if(ssortfieldinner!=null && ssortfieldinner.Trim().Length>0)
				sortfieldinner=mresString.GetString(ssortfieldinner);
		
			// An inner sort is shown only together with an outer one. With no outer field the row
			// is "N/A" even if an inner field is set.
			if(sortfield!="")
			{
					sortfield=sortfield+" - "+csortdirection;
					if(sortfieldinner!="")
					sortfield=sortfield+", "+sortfieldinner+" - "+csortdirectioninner;
			}		
			else
				sortfield="N/A";			
			arrParams[7,0]="CP_Sort";
			arrParams[7,1]=sortfield;

			// Logs every row as name=value, including rows whose value is still null.
			for (int i=0;i<10;i++)
				GfiLogging.GFILog.LogEntry(GFILogType.Informational, arrParams[i,0]+"="+arrParams[i,1]);

			return arrParams;
		}
		
		/// <summary>
		/// Scheduled counterpart of the Filter overload. It branches on the prefix of the
		/// schedule's parentID: a default-report parent reads everything from the schedule's own
		/// nodes, a filter parent reuses the Filter overload with _filter, and any other parent
		/// yields null.
		/// </summary>
		public string[,] GetParametersValues(ScheduleSettings schedSettings, string runCondition, Filter _filter)
		{
			GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Enters in GetParametersValues");
			// Forcing "Custom" means the switch below always takes its dates from the schedule's
			// stored tab settings, whatever run condition the caller passed in.
			runCondition="Custom";

			// Supplies the id prefixes DefaultPluginId and FilterPluginId, which are compared with
			// the start of parentID.
			SmartPlugger.CommIdObject plugginIdObj=new SmartPlugger.CommIdObject();
			
			String parentId=schedSettings.GetProperty("parentID");
			//parent is default report = > use schedule settings
			if (parentId.StartsWith (plugginIdObj.DefaultPluginId))
			{
				GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Parent is Default report");
				// Same ten-row layout as the Filter overload, filled from
				// schedSettings.GetProperty instead of filter reads.
				string[,] arrParams= new string[10,2];
				CultureInfo ci=new CultureInfo("en-US",false);

				//Get Report Title
				string title="";
				title = schedSettings.GetProperty("reportTitle");
				arrParams[0,0] = "CP_RepTitle";
				arrParams[0,1] = schedSettings.GetProperty("reportTitle");

				arrParams[1,0] = "CP_RepDescription";
				arrParams[1,1] = schedSettings.GetProperty("description");

				arrParams[6,0]="ShowCoverPage";
				arrParams[6,1]=schedSettings.GetProperty("showCoverPage");
			
				//Get the report filters description for the cover page
				string strQuery = "";
				// The same cover-page filter text as in the Filter overload, walking the queries
				// stored in the schedule.
				bool more=schedSettings.MoveFirstQuery();
				bool and=false;
				int lBraces=0,rBraces=0;
				if (more && strQuery!="") {strQuery+=" and (";and=true;}
				while (more)
				{
					try
					{
						if (schedSettings.GetQueryProperty("lbracket")=="")lBraces=0;
						else lBraces=int.Parse(schedSettings.GetQueryProperty("lbracket"));
						if (schedSettings.GetQueryProperty("rbracket")=="")rBraces=0;
						else rBraces=int.Parse(schedSettings.GetQueryProperty("rbracket"));
					}
					catch(Exception e)
					{
						GFILog.LogEntry(GFILogType.Error, e.ToString());
					}
					
					if (schedSettings.GetQueryProperty("operator").Length>0)
						strQuery+=" "+schedSettings.GetQueryProperty("operator")+" "; 
					if(lBraces>0)
					{
						for(int i=0;i<lBraces;i++)strQuery+="( ";
					}
					strQuery+=schedSettings.GetQueryProperty("name")+" "+
						schedSettings.GetQueryProperty("stringcondition")+" "+
						schedSettings.GetQueryProperty("");
					if(rBraces>0)
					{
						for(int i=0;i<rBraces;i++)strQuery+=" )";
					}
					more=schedSettings.MoveNextQuery();
				}
				if (and) {strQuery+=" )";}
				arrParams[2,0]="CP_RepFilters";
				arrParams[2,1]=strQuery;
			
				arrParams[3,0]="CP_DateFrom";
				arrParams[4,0]="CP_DateTo";
				arrParams[8,0]="CP_LastScan";
				switch (runCondition)
				{
					case "LNSS7_LastScan":
						//Last Scan
						arrParams[3,1]=GetDateTimeOfLastScan();
						arrParams[4,1]=GetDateTimeOfLastScan();
						arrParams[8,1]="True";
						break;
					case "LNSS7_Last7Days":
						//Last 7 days
						DateTime from7=new DateTime(DateTime.Now.Year
							,DateTime.Now.Month
							,DateTime.Now.Day
							,0,0,0);
						from7=from7.AddDays(-6);
						DateTime to7=new DateTime(DateTime.Now.Year
							,DateTime.Now.Month
							,DateTime.Now.Day
							,23,59,59);
						arrParams[3,1]=from7.ToString();
						arrParams[4,1]=to7.ToString();
						arrParams[8,1]="False";
						break;
					case "LNSS7_Last30Days":
						//Last 30 days
						DateTime from30=new DateTime(DateTime.Now.Year
							,DateTime.Now.Month
							,DateTime.Now.Day
							,0,0,0);
						from30=from30.AddDays(-29);
						DateTime to30=new DateTime(DateTime.Now.Year
							,DateTime.Now.Month
							,DateTime.Now.Day
							,23,59,59);
						arrParams[3,1]=from30.ToString();
						arrParams[4,1]=to30.ToString();
						arrParams[8,1]="False";
						break;
					case "LNSS_CustomDate":
					case "Custom":
						//Custom
						GFILog.LogEntry(GFILogType.Informational,"Custom Run Condition");
						// SetScheduledWorkingNode does for the schedule what SelectTab does for a
						// Filter: later GetProperty calls read from that node.
						schedSettings.SetScheduledWorkingNode("tabCompare");
						string target= schedSettings.GetProperty("target");
						string profile= schedSettings.GetProperty("profile");

						//if they have both target and profile, they are filters on a compare section
						if (target!=null && target.Trim().Length!=0 && profile!=null && profile.Trim().Length!=0)
						{
							//it is filter on a compare section but we can't set the value from
							try
							{
								DateTime valueFrom=DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("rangeFirst"),ci));
								DateTime valueTo=DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("rangeLast"),ci));
								arrParams[3,0]="CP_DateFrom";
								arrParams[3,1]=valueFrom.ToString();
								arrParams[4,0]="CP_DateTo";
								arrParams[4,1]=valueTo.ToString();
							}
							catch (Exception ex)//just watch - can be one of the various profileness filters
							{
								GFILog.LogEntry(GFILogType.Warning, "Unable to convert from OADate, using default values.");
								//we consider that only profile and target filters
								//are selected => no date selection => use defaults
								arrParams[3,0]="CP_DateFrom";
								arrParams[3,1]=DateTime.Now.ToString();
								arrParams[4,0]="CP_DateTo";
								arrParams[4,1]=DateTime.Now.ToString();
							}
						}
						else //it is a standard filter, using the tabPeriod
						{
							//now suppose it is a filter on period
							schedSettings.SetScheduledWorkingNode("tabPeriod");
							int whichSelected=0;
							try
							{
								// Convert.ToInt32 turns a null value into 0, so a missing
								// selectedType acts as a relative period. Non-numeric text throws,
								// and the method then returns null.
								whichSelected=Convert.ToInt32(schedSettings.GetProperty("selectedType"));
							}
							catch(Exception ex)//custom compare for example
							{
								return null;
							}
							//acordingly to period type
							switch(whichSelected)
							{
								case 0: //relative period
									int tempyear=DateTime.Now.Year;
									int tempmonth=DateTime.Now.Month;
									int tempday=DateTime.Now.Day;
									int relativeVal=0;
									try
									{
										relativeVal=int.Parse(schedSettings.GetProperty("relativeVal"));
									}
									catch(Exception ex)//custom compare for example
									{
										return null;
									}
									switch(relativeVal)
									{
										case 0://maziros sunxronismoy
											DateTime datefromcase0=new DateTime(tempyear,tempmonth,tempday,0,0,0);
											DateTime datetocase0=new DateTime(tempyear,tempmonth,tempday,23,59,59);
											arrParams[3,1]=datefromcase0.ToString();
											arrParams[4,1]=datetocase0.ToString();
											arrParams[8,1]="False";
											break;
										case 1://xtes
											DateTime datefromcase1=new DateTime(tempyear,tempmonth,tempday,0,0,0);
											datefromcase1=datefromcase1.AddDays(-1);
											DateTime datetocase1=new DateTime(tempyear,tempmonth,tempday,23,59,59);
											datetocase1=datetocase1.AddDays(-1);
											arrParams[3,1]=datefromcase1.ToString();
											arrParams[4,1]=datetocase1.ToString();
											arrParams[8,1]="False";
											break;
										case 2://last 7 days
											DateTime datefromcase2=new DateTime(tempyear,tempmonth,tempday,0,0,0);
											datefromcase2=datefromcase2.AddDays(-6);
											DateTime datetocase2=new DateTime(tempyear,tempmonth,tempday,23,59,59);
											arrParams[3,1]=datefromcase2.ToString();
											arrParams[4,1]=datetocase2.ToString();
											arrParams[8,1]="False";
											break;
										case 3://this month
											DateTime datefromcase3=new DateTime(tempyear,tempmonth,1,0,0,0);
											DateTime datetocase3=new DateTime(tempyear,tempmonth,tempday,23,59,59);
											arrParams[3,1]=datefromcase3.ToString();
											arrParams[4,1]=datetocase3.ToString();
											arrParams[8,1]="False";
											break;
										case 4://last month
											GFILog.LogEntry(GFILogType.Informational, "-----> tempyear = {0}; tempmonth = {1}", tempyear, tempmonth);
											DateTime datefromcase4=new DateTime(tempyear,tempmonth,1,0,0,0);
											datefromcase4=datefromcase4.AddMonths(-1);
											DateTime datetocase4=new DateTime(tempyear,tempmonth,1,0,0,0);
											datetocase4=datetocase4.AddSeconds(-1);
											arrParams[3,1]=datefromcase4.ToString();
											arrParams[4,1]=datetocase4.ToString();

											arrParams[8,1]="False";
											break;
									}
									break;
								case 1: //single day
									//get the date from the day datefield and use it for both
									try
									{
										DateTime dateselectedcase1_df=DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("dayDate"),ci)).Date;
										DateTime dateselectedcase1_dt=DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("dayDate"),ci)).Date.AddSeconds(86399);
										arrParams[3,1]=dateselectedcase1_df.ToString();
										arrParams[4,1]=dateselectedcase1_dt.ToString();
									}
									catch (Exception ex)
									{
										GFILog.LogEntry(GFILogType.Warning, "Unable to convert from OADate, using default values.");
										//we consider that only profile and target filters
										//are selected => no date selection => use defaults
										DateTime dateselectedcase1_df=DateTime.Now.Date;
										DateTime dateselectedcase1_dt=DateTime.Now.Date.AddSeconds(86399);
										arrParams[3,1]=dateselectedcase1_df.ToString();
										arrParams[4,1]=dateselectedcase1_dt.ToString();
									}
									arrParams[8,1]="False";
									break;
								case 2: //calendar month
									//get the year & mouth and calculate all the days from the month in that year
									try
									{
										int yearselectedcase2=int.Parse(schedSettings.GetProperty("monthYear"));
										int montselectedcase2=int.Parse(schedSettings.GetProperty("monthMonth"))+1;
										DateTime datefromcase2_df=new DateTime(yearselectedcase2
											,montselectedcase2
											,1,0,0,0);
										//the last second of the month
										DateTime datefromcase2_dt=new DateTime(yearselectedcase2
											,montselectedcase2
											,DateTime.DaysInMonth(yearselectedcase2,montselectedcase2)
											,23,59,59);

										arrParams[3,1]=datefromcase2_df.ToString();
										arrParams[4,1]=datefromcase2_dt.ToString();
									}
									catch (Exception ex)
									{
										GFILog.LogEntry(GFILogType.Warning, "Unable to convert from OADate, using default values.");
										//we consider that only profile and target filters
										//are selected => no date selection => use defaults
										DateTime dateselecteddfc2_df=DateTime.Now.Date;
										DateTime dateselecteddfc2_dt=DateTime.Now.Date.AddSeconds(86399);
										arrParams[3,1]=dateselecteddfc2_df.ToString();
										arrParams[4,1]=dateselecteddfc2_dt.ToString();
									}
									arrParams[8,1]="False";
									break;
								case 3: //range of dates
									//get the from calendar and make 00:00:00 and the to and make 23:59:59
									try
									{
										DateTime valueFrom=DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("rangeFirst"),ci));
										DateTime valueTo=DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("rangeLast"),ci));
										arrParams[3,1]=valueFrom.ToString();
										arrParams[4,1]=valueTo.ToString();
									}
									catch (Exception ex)
									{
										GFILog.LogEntry(GFILogType.Warning, "Unable to convert from OADate, using default values.");
										//we consider that only profile and target filters
										//are selected => no date selection => use defaults
										DateTime dfc3_df=DateTime.Now;
										DateTime dfc3_tf=DateTime.Now;
										arrParams[3,1]=dfc3_df.ToString();
										arrParams[4,1]=dfc3_tf.ToString();
									}
									arrParams[8,1]="False";
									break;
								case 4: //last scan
									schedSettings.SetScheduledWorkingNode("tabScanSelection");
									string uselastscancase4=schedSettings.GetProperty("useLastScan");
									if (uselastscancase4!=null && uselastscancase4.Trim().Length!=0 && Boolean.Parse(uselastscancase4))
									{
										arrParams[3,1]=GetDateTimeOfLastScan();
										arrParams[4,1]=GetDateTimeOfLastScan();
										arrParams[8,1]="True";
										GFILog.LogEntry(GFILogType.Informational, "useLastScan = {0}",arrParams[3,1]);
										break;
									}
									string selectedScanscase4=schedSettings.GetProperty("scanSession");
									if(selectedScanscase4!=null && selectedScanscase4.Trim().Length !=0)
									{
										arrParams[3,1]=GetScanDateLimit(selectedScanscase4, true);
										arrParams[4,1]=GetScanDateLimit(selectedScanscase4, false);
										arrParams[8,1]="False";
										GFILog.LogEntry(GFILogType.Informational, "min = {0}; max = {1}", arrParams[3,1], arrParams[4,1]);
									}
									break;
							} //switch for the period type
						}					
						break; //case "Custom"

					default:
						break;
				} //sitch runCondition

				//Generated By
				arrParams[5,0]="CP_GeneratedBy";
				arrParams[5,1]=Environment.UserName;

				//Get Sorting Options
				//--------------------------
				//Retrieve sort options from the tabGeneral
				//--------------------------
				schedSettings.SetScheduledWorkingNode("tabGeneral");
				string ssortfield=schedSettings.GetProperty("selectedSortField");
				string csortdirection=schedSettings.GetProperty("sortDirection");
				string ssortfieldinner=schedSettings.GetProperty("innerSelectedSortField");
				string csortdirectioninner=schedSettings.GetProperty("innerSortDirection");

				// Sort display names come from the module strings of a PluginConfig built for the
				// fixed id, not from this instance's pluginCfg.
				PluginConfig mpluginCfg=new PluginConfig("mainPluginLNSS8Id");
				ResStrings mresString=new ResStrings(mpluginCfg.ModuleStringsFile);
				mresString.SetModule("SortFieldsName");
	
				string sortfield="";
				if(ssortfield!=null && ssortfield.Trim().Length>0)
					sortfield=mresString.GetString(ssortfield);

				string sortfieldinner="";
				if(ssortfieldinner!=null && ssortfieldinner.Trim().Length>0)
					sortfieldinner=mresString.GetString(ssortfieldinner);
		
				if(sortfield!="")
				{
					sortfield=sortfield+" - "+csortdirection;
					if(sortfieldinner!="")
						sortfield=sortfield+", "+sortfieldinner+" - "+csortdirectioninner;
				}		
				else
					sortfield="N/A";			
				arrParams[7,0]="CP_Sort";
				arrParams[7,1]=sortfield;

			
				// Selected again because the period and scan-selection branches may have moved the
				// working node. topCount must be read from tabGeneral.
				schedSettings.SetScheduledWorkingNode("tabGeneral");
			
				//Get Report TopCount
				arrParams[9,0]="Pm-TopCount";
				arrParams[9,1]="20";
				// As in the Filter overload, only a non-blank value replaces the default of 20.
				string czem=schedSettings.GetProperty("topCount");
				if (czem!= null && czem.Trim().Length>0)
				arrParams[9,1]= czem;
				GFILog.LogEntry(GFILogType.Informational, "Report Parameters : Scheduled based on Default Report");

				for (int i=0;i<10;i++)
					GfiLogging.GFILog.LogEntry(GFILogType.Informational, arrParams[i,0]+"="+arrParams[i,1]);


				return arrParams;
			}
			//parent is a custom report = > use filter
			else if (parentId.StartsWith(plugginIdObj.FilterPluginId))
			{
				// A filter-based parent keeps its settings in the Filter, so the interactive
				// builder is reused with the parent filter passed in as _filter.
				GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Parent is Custom report");

				GfiLogging.GFILog.LogEntry(GFILogType.Informational, "BEFORE CALLING Non-Schedule Func.");

				string[,] arrParams= new string[10,2];
				runCondition="Custom";
				// Runs the interactive path with "Custom", the same condition the default-report
				// branch forces.
				arrParams = GetParametersValues(_filter,runCondition);

				for (int i=0;i<10;i++)
					GfiLogging.GFILog.LogEntry(GFILogType.Informational, "SCH on CUSTOM : "+arrParams[i,0]+"="+arrParams[i,1]);

				return arrParams;
			}
			
			//custom plugin - should not happen
			GfiLogging.GFILog.LogEntry(GFILogType.Error, "Parent is plug-in");
			// A parent that matches neither prefix gets no parameters.
			return null;
		}
		#endregion
		#endregion
		
		#region DATA
		/// <summary>
		/// Read-only access to the snapshot that GenerateCompares takes before each comparison run.
		/// </summary>
		public static int LastComparesId
		{
			get
			{
				return lastComparesId;
			}
		}
		/// <summary>
		/// Returns MAX(ComparesId) from the Compares table, opening its own connection from the
		/// fixed plugin id's connection string file. An empty table yields a NULL that converts to
		/// "", so the result is -1. Database errors are not caught here; they reach the try blocks
		/// of GetCompareSelection and GetCompareSelectionScheduled.
		/// </summary>
		private static int GetLastComparesId()
		{
			ADODB.ConnectionClass adoConn=new ADODB.ConnectionClass();
		
			PluginConfig pCfg=new PluginConfig("mainPluginLNSS8Id");
			PluginSettings pSettings=new PluginSettings(null, pCfg.ConnectionStringFile);
			adoConn.Open(pSettings.ConnectionString, "", "", 0);
			ADODB.Recordset adoRst=new Recordset();
			// MAX returns one row even for an empty table, which is why the "" check below is the
			// test for "no compares yet".
			string queryString="SELECT MAX([ComparesId]) AS [MaxComparesID] FROM [Compares]";
			adoRst.Open(queryString, adoConn, CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic, (int)CommandTypeEnum.adCmdText);
			adoRst.MoveFirst();
			if(!adoRst.EOF)
			{
				string maxComparesID=adoRst.Fields["MaxComparesID"].Value.ToString();
				adoRst.Close();
				adoConn.Close();
				// Example: rows with ids up to 57 give 57, and the report later keeps only ids
				// above 57.
				if(maxComparesID!="")
					return Int32.Parse(maxComparesID);
			}
			return -1;		
		}
		/// <summary>
		/// Runs the comparisons a compare report needs from an interactive filter. It records the
		/// current highest ComparesId and reads profile and target from tabGeneral. It then lists
		/// matching scan sessions in CreatedOn order, optionally narrowed to the sessions chosen in
		/// tabScanSelection, pairs them up and hands the pairs to CompareWorkDialog. forLastDays 7
		/// or 30 picks a fixed window; any other value uses the filter's period tab.
		/// </summary>
		private static void GenerateCompares(Filter filter, bool isScheduled, int forLastDays, string sDatabaseType)
		{
			// The snapshot is taken before the comparisons run. GetLastComparesIdDataParam then
			// builds a filter that keeps only ComparesId values above it, which restricts the
			// report to rows added by this run.
			lastComparesId=GetLastComparesId();

			//get profile and target from general
			filter.SelectTab("tabGeneral");
			// Both profile and target must be non-blank, otherwise the method does nothing after
			// taking the snapshot.
			string profile=filter.GetProperty("profile",true);
			string target=filter.GetProperty("scanTarget",true);

			//get schedule or reference scan
			filter.SelectTab("tabCompare");
			// A non-blank standard marks a comparison against a fixed reference scan whose id is
			// stdScanId; stdDate is read but not used in the steps below.
			string standard=filter.GetProperty("standard",true);
			string stdDate=filter.GetProperty("stdDateValue",true);
			string stdScan=filter.GetProperty("stdScanId",true);

			//we need that profile and target to be set
			if (profile!=null && profile.Trim().Length!=0 && target!=null && target.Trim().Length!=0)
			
			{
				// The connection opened inside the try is closed in finally, so a failure while
				// listing or pairing sessions still releases it.
				ADODB.ConnectionClass connExi=new ADODB.ConnectionClass();
				try
				{
				
					PluginConfig pCfg=new PluginConfig("mainPluginLNSS8Id");
					PluginSettings pSettings=new PluginSettings(null, pCfg.ConnectionStringFile);
					connExi.Open(pSettings.ConnectionString, "", "", 0);
					ADODB.Recordset rstExi=new Recordset();

					// Holds the reference scan's id, parsed from stdScanId, despite the name. Zero
					// means no reference scan. A non-numeric stdScanId throws, the error is logged
					// in the catch below, and no comparison runs.
					int referenceScanCreateDate=0;
					//standard is set if it is an "Standard Scan" filter, then take the session id
					if (standard!=null && standard.Trim().Length!=0)
						referenceScanCreateDate=Int32.Parse(stdScan); 

					// The date restriction is built on [Scans].[CreatedOn] in the current database
					// dialect; an empty or null result means no date restriction in the query.
					string filterDate="";
					//days modifier
					if (forLastDays==7)
						filterDate=GetLastDaysSelection(true, sDatabaseType, "[Scans].[CreatedOn]");
					else if (forLastDays==30)
						filterDate=GetLastDaysSelection(false, sDatabaseType, "[Scans].[CreatedOn]");
					else
						filterDate=GetCustomDateSelection(filter, "[Scans].[CreatedOn]", sDatabaseType);

					// Without a reference scan only the chosen target's scans are paired. With a
					// reference scan every scan of the profile is listed, whatever its target.
					string hasStandardString="";
					if (referenceScanCreateDate==0)
						hasStandardString=" [ScanTarget]='"+Format4Sql(target)+"' AND ";

					string strQuery="";
					// ORDER BY CreatedOn matters: the chaining below pairs each session with the
					// next one in time.
					if (filterDate!=null && filterDate.Trim().Length!=0)
						strQuery="SELECT [Session] FROM [Scans] WHERE " 
							+ hasStandardString + " [Profile]='"+Format4Sql(profile)+"' AND "
							+ filterDate +" ORDER BY [CreatedOn]";
					else
						strQuery="SELECT [Session] FROM [Scans] WHERE " 
							+ hasStandardString + " [Profile]='"+Format4Sql(profile)+"' ORDER BY [CreatedOn]";

					rstExi.Open(strQuery, connExi, CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic, (int)CommandTypeEnum.adCmdText);
					rstExi.MoveFirst();
				
					// Holds the session numbers that pass the optional selection, in CreatedOn
					// order.
					ArrayList scanSessions=new ArrayList();
				
					filter.SelectTab("tabScanSelection");
					// This comma-separated list is the same scanSession value that
					// GetTabScanSelectionDataParam turns into the report's session filter.
					string selectedScansSearchByDate=filter.GetProperty("scanSession", true);
					while(! rstExi.EOF)
					{
						// Membership is tested on the decimal text of the integer session. A
						// selection entry matches only when it is exactly that text, so "7"
						// matches session 7 but " 7" does not.
						int currentScanSession=Int32.Parse(rstExi.Fields["Session"].Value.ToString());
						if (selectedScansSearchByDate!=null && selectedScansSearchByDate.Trim().Length!=0)
								{
							if(Array.IndexOf(selectedScansSearchByDate.Split(','), currentScanSession.ToString())>=0)
							{
								scanSessions.Add(currentScanSession);
								GFILog.LogEntry(GFILogType.Informational, "Push for compare session : " + currentScanSession);
							}
						}
						else //there is no filter for session
						{
							scanSessions.Add(currentScanSession);
							GFILog.LogEntry(GFILogType.Informational, "Push for compare session : " + currentScanSession);
						}
						rstExi.MoveNext();
					}
		
					////////////////////////
					//there are scans for the combination, no do the compare & report steps
					if (scanSessions.Count>1  // or there is only one session and only predefined scan selected
						|| (scanSessions.Count==1 && referenceScanCreateDate!=0 ) 
						)
					{
						
						// A comparison runs when at least two sessions remain, so they can be
						// chained, or when one session remains and there is a reference scan to
						// compare it with.
						GFILog.LogEntry(GFILogType.Informational, "BEFORE - Calling ctr of custom dialog");
						CompareWorkDialog diag=new CompareWorkDialog();
						diag.StartPosition=FormStartPosition.CenterScreen;

						if (referenceScanCreateDate==0)//search by date
						{
							// Chained pairs, each session with the next: sessions 5, 8 and 12 give
							// (5,8) and (8,12), so CompareCount is 2. The third column holds the
							// reference id, which is 0 here.
							diag.CompareCount=scanSessions.Count-1;
							diag.CompareArgs=new int[scanSessions.Count-1,3];
							for(int i=0;i<scanSessions.Count-1;i++)
							{
								//create the list
								diag.CompareArgs[i,0]=(int)scanSessions[i];
								diag.CompareArgs[i,1]=(int)scanSessions[i+1];
								diag.CompareArgs[i,2]=referenceScanCreateDate;
							}
						}
						else //standard scan - predefined
						{
							//i need to get the Session of the standard date from Scans table
							string reference_session="";
							// Finds the Scans session that owns the reference ScanID by joining
							// Scan to Scans on ScansID.
							string strReferenceData="SELECT [Session] FROM [Scans] INNER JOIN [Scan] ON [Scan].[ScansID]=[Scans].[ScansID] WHERE [ScanID]="+referenceScanCreateDate.ToString();
							ADODB.Recordset rstReferenceSession=new Recordset();
							rstReferenceSession.Open(strReferenceData, connExi , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
							rstReferenceSession.MoveFirst();
							if(!rstReferenceSession.EOF)
								reference_session=rstReferenceSession.Fields["Session"].Value.ToString();
							diag.CompareCount=scanSessions.Count;
							diag.CompareArgs=new int[scanSessions.Count,3];
							for(int i=0;i<scanSessions.Count;i++)
							{
								//create the list
								diag.CompareArgs[i,0]=(int)scanSessions[i];
								// Every listed session is paired with the reference session:
								// sessions 5 and 8 with reference session 3 give (5,3) and (8,3).
								// If no reference session was found, parsing "" throws and the
								// whole run is logged and skipped.
								diag.CompareArgs[i,1]=Int32.Parse(reference_session);
								diag.CompareArgs[i,2]=referenceScanCreateDate;
							}
						}

						//do it asynchrone
						if (!isScheduled)
						{
							// For an interactive run the result of FindDialog.Search is used as
							// the owner window of the modal progress dialog, and its title comes
							// from the LoadReport module.
							ResStrings mresString=new ResStrings(Config.ModuleStringsFile);
							mresString.SetModule("LoadReport");
							FindDialog fd=new FindDialog(mresString.GetString("IDS_DialogTitle"));
							GFILog.LogEntry(GFILogType.Informational, "BEFORE - Calling ShowDialog");
							diag.ShowDialog(fd.Search());
						}
						else // and scheduled
						{
							GFILog.LogEntry(GFILogType.Informational, "Starting Scheduled Comparison Process");
							// Scheduled runs perform the comparisons in this call and return only
							// when they have finished.
							diag.StartComparisonsScheduled();
							GFILog.LogEntry(GFILogType.Informational, "Comparison Process Finished");
						}
					}
					else
						GFILog.LogEntry(GFILogType.Informational, "No Comparision should be made, due to filter conditions.");
				}
				catch (Exception ex)
				{
					GFILog.LogEntry(GFILogType.Error, ex.Message);
				}
				finally
				{
					// Runs on success and on failure, so the connection opened above is released
					// either way.
					connExi.Close();
				}
			}
		}
		/// <summary>
		/// Scheduled version of GenerateCompares. Profile, target, session selection and period
		/// come from the schedule, while the compare-tab settings come from the parent filter.
		/// Unlike the interactive version it needs more than one session even when a reference scan
		/// is set, and it always runs the comparisons synchronously.
		/// </summary>
		private static void GenerateComparesScheduled(ScheduleSettings schedSettings, Filter parentFilter, string sDatabaseType)
		{
			// As in GenerateCompares, the snapshot is taken before any comparison so that the
			// report can keep only the compares added by this run.
			lastComparesId=GetLastComparesId();

			//get profile and target from general
			schedSettings.SetScheduledWorkingNode("tabGeneral");
			string profile=schedSettings.GetProperty("profile");
			string target=schedSettings.GetProperty("scanTarget");

			//get schedule or reference scan
			parentFilter.SelectTab("tabCompare");
			// The reference-scan settings are read from the parent filter's compare tab, because
			// they come from there and not from the schedule.
			string standard=parentFilter.GetProperty("standard", true);
			string stdDate=parentFilter.GetProperty("stdDateValue", true);
			string stdScan=parentFilter.GetProperty("stdScanId", true);

			//we need that profile and target to be set
			if (profile!=null && profile.Trim().Length!=0 && target!=null && target.Trim().Length!=0)
			{
				// The connection opened inside the try is closed in finally, so a failure while
				// listing or pairing sessions still releases it.
				ADODB.ConnectionClass connExi=new ADODB.ConnectionClass();
				try
				{
				
					PluginConfig pCfg=new PluginConfig("mainPluginLNSS8Id");
					PluginSettings pSettings=new PluginSettings(null, pCfg.ConnectionStringFile);
					connExi.Open(pSettings.ConnectionString, "", "", 0);
					ADODB.Recordset rstExi=new Recordset();

					// Zero means no reference scan; a non-numeric stdScanId throws and is logged
					// in the catch below.
					int referenceScanCreateDate=0;
					//standard is set if it is an "Standard Scan" filter, then take the session id
					if (standard!=null && standard.Trim().Length!=0)
						referenceScanCreateDate=Int32.Parse(stdScan); 

					// The target restriction applies only when there is no reference scan, as in
					// GenerateCompares.
					string hasStandardString="";
					if (referenceScanCreateDate==0)
						hasStandardString=" [ScanTarget]='"+Format4Sql(target)+"' AND ";

					// Returns null for an unknown period type; the null check below then leaves
					// the query without a date restriction.
					string filterDate=GetCustomDateSelectionSchedule(schedSettings, "[Scans].[CreatedOn]", sDatabaseType);

					string strQuery="";
					// As in GenerateCompares, sessions come back in CreatedOn order for chaining.
					if (filterDate!=null && filterDate!="")
						strQuery="SELECT [Session] FROM [Scans] WHERE " 
							+ hasStandardString + " [Profile]='"+Format4Sql(profile)+"' AND "
							+ filterDate +" ORDER BY [CreatedOn]";
					else
						strQuery="SELECT [Session] FROM [Scans] WHERE " 	
							+ hasStandardString + " [Profile]='"+Format4Sql(profile)+"' ORDER BY [CreatedOn]";

					GFILog.LogEntry(GFILogType.Informational, "Filter query for generation : "+strQuery);
					rstExi.Open(strQuery, connExi, CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic, (int)CommandTypeEnum.adCmdText);
					rstExi.MoveFirst();
				
					ArrayList scanSessions=new ArrayList();
				
					schedSettings.SetScheduledWorkingNode("tabScanSelection");
					// The optional comma-separated selection, read from the schedule's own
					// scan-selection node.
					string selectedScansSearchByDate = schedSettings.GetProperty("scanSession");
					while(! rstExi.EOF)
					{
						int currentScanSession=Int32.Parse(rstExi.Fields["Session"].Value.ToString());
						if (selectedScansSearchByDate!=null && selectedScansSearchByDate.Trim().Length!=0)
						{
							if(Array.IndexOf(selectedScansSearchByDate.Split(','), currentScanSession.ToString())>=0)
							{
								GFILog.LogEntry(GFILogType.Informational, "Push for comparison, session : "+currentScanSession.ToString());
								scanSessions.Add(currentScanSession);
							}
						}
						else
						{
							GFILog.LogEntry(GFILogType.Informational, "Push for comparison, session : "+currentScanSession.ToString());
							scanSessions.Add(currentScanSession);
						}
						rstExi.MoveNext();
					}
		
					////////////////////////
					//there are scans for the combination, no do the compare & report steps
					if (scanSessions.Count>1)
					{
						
						// Needs at least two sessions; a single session is not compared even with
						// a reference scan.
						GFILog.LogEntry(GFILogType.Informational, "BEFORE - Calling ctr of custom dialog");
						CompareWorkDialog diag=new CompareWorkDialog();
						diag.StartPosition=FormStartPosition.CenterScreen;

						if (referenceScanCreateDate==0)//search by date
						{
							diag.CompareCount=scanSessions.Count-1;
							diag.CompareArgs=new int[scanSessions.Count-1,3];
							for(int i=0;i<scanSessions.Count-1;i++)
							{
								//create the list
								diag.CompareArgs[i,0]=(int)scanSessions[i];
								diag.CompareArgs[i,1]=(int)scanSessions[i+1];
								diag.CompareArgs[i,2]=referenceScanCreateDate;
							}
						}
						else //standard scan - predefined
						{
							//i need to get the Session of the standard date from Scans table
							string reference_session="";
							string strReferenceData="SELECT [Session] FROM [Scans] INNER JOIN [Scan] ON [Scan].[ScansID]=[Scans].[ScansID] WHERE [ScanID]="+referenceScanCreateDate.ToString();
							ADODB.Recordset rstReferenceSession=new Recordset();
							rstReferenceSession.Open(strReferenceData, connExi , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
							rstReferenceSession.MoveFirst();
							if(!rstReferenceSession.EOF)
								reference_session=rstReferenceSession.Fields["Session"].Value.ToString();
							diag.CompareCount=scanSessions.Count;
							diag.CompareArgs=new int[scanSessions.Count,3];
							for(int i=0;i<scanSessions.Count;i++)
							{
								//create the list
								diag.CompareArgs[i,0]=(int)scanSessions[i];
								diag.CompareArgs[i,1]=Int32.Parse(reference_session);
								diag.CompareArgs[i,2]=referenceScanCreateDate;
							}
						}

						//do it synchrone
						GFILog.LogEntry(GFILogType.Informational, "Starting Scheduled Comparison Process");
						// Runs the comparisons synchronously, with no dialog shown.
						diag.StartComparisonsScheduled();
						GFILog.LogEntry(GFILogType.Informational, "Comparison Process Finished");
					}
					else
						GFILog.LogEntry(GFILogType.Informational, "No Comparision should be made, due to filter conditions.");
				}
				catch (Exception ex)
				{
					GFILog.LogEntry(GFILogType.Error, ex.Message);
				}
				finally
				{
					connExi.Close();
				}
			}
		}
		/// <summary>
		/// Builds the ORDER BY text from tabGeneral. The direction is added after the last column
		/// and, through Replace, after every comma, so a multi-column field sorts every column the
		/// same way. Example: "[A],[B]" with Ascending gives "[A] ASC,[B] ASC". A direction other
		/// than Ascending/Descending leaves the columns without a suffix.
		/// </summary>
		private string GetTabGeneralSortParam(AppPlugin.AppPlugIn p_appPlugIn, Filter filter)
		{
			GFILog.LogEntry(GFILogType.Informational, "Retriving Sort Parameters From tabGeneral");
			string strSortOrder = "";
			filter.SelectTab("tabGeneral");
			string selectedSortField = filter.GetProperty("selectedSortField", true);
			string strSortDirection = filter.GetProperty("sortDirection", true);
			if(selectedSortField!=null && selectedSortField.Trim().Length>0 && strSortDirection!=null && strSortDirection.Trim().Length>0)
			{
				// The field text is put into SQL unchanged; it is expected to be column text, not
				// a display name.
				strSortOrder+=selectedSortField;
				if(strSortDirection=="Ascending")
				{
					strSortOrder+=" ASC";
					strSortOrder=strSortOrder.Replace(",", " ASC,");
				}
				else if(strSortDirection=="Descending")
				{
					strSortOrder+=" DESC";
					strSortOrder=strSortOrder.Replace(",", " DESC,");
				}
			}

			// The inner sort is read from the same tab and handled the same way. It starts with a
			// space, so joining gives e.g. "[A] ASC,  [C] DESC".
			string innerSelectedSortField = filter.GetProperty("innerSelectedSortField", true);
			string innerSortDirection = filter.GetProperty("innerSortDirection", true);

			string innerSortOrder="";
			if(innerSelectedSortField!=null && innerSelectedSortField.Trim().Length>0 && innerSortDirection!=null && innerSortDirection.Trim().Length>0)
			{
				innerSortOrder=" "+innerSelectedSortField;
				if(innerSortDirection=="Ascending")
				{
					innerSortOrder+=" ASC";
					innerSortOrder=innerSortOrder.Replace(",", " ASC,");
				}
				else if(innerSortDirection=="Descending")
				{
					innerSortOrder+=" DESC";
					innerSortOrder=innerSortOrder.Replace(",", " DESC,");
				}
			}

			// The inner sort is appended only when its field and direction are both non-blank.
			if (innerSortOrder!="")
				strSortOrder=strSortOrder+", "+innerSortOrder;
			return strSortOrder;
		}
		/// <summary>
		/// Builds "[Scans].[Profile]='p' " plus an OR group of targets, after checking that the
		/// database has scans for them. A profile with no scans, or a target list with none
		/// scanned, shows a warning and returns "". The target check and clause are skipped when
		/// the compare tab has a standard reference scan.
		/// </summary>
		private string GetTabGeneralProfileParam(AppPlugin.AppPlugIn p_appPlugIn, Filter filter, string m_sConnectionString)
		{
			GFILog.LogEntry(GFILogType.Informational, "Retriving Profile Params from tabGeneral");
			string m_sConnString="";
			// An empty connection argument means the host plugin's connection string is used. A
			// non-empty one lets the scheduled path call this with a null plugin.
			if (m_sConnectionString=="")
				m_sConnString=p_appPlugIn.GetConnectionString();
			else
				m_sConnString=m_sConnectionString;
			string strProfileQuery="";
			filter.SelectTab ("tabGeneral");
			string profile =filter.GetProperty("profile",true);
			string target=filter.GetProperty("scanTarget",true);
			if(profile!=null && profile.Trim().Length>0)
			{
				// The profile is escaped once here and the same escaped value is reused in the
				// fragment and in both validation queries.
				profile=Format4Sql(profile);
				strProfileQuery = "[Scans].[Profile]='"+profile+"' ";
				try
				{
					ADODB.ConnectionClass profileconn=new ADODB.ConnectionClass();
					profileconn.Open(m_sConnString , "" , "" , 0 );
					ADODB.Recordset rstProfile=new Recordset();
					// The query only checks whether any Scans row carries the profile; the rows
					// themselves are not read.
					rstProfile.Open("SELECT * FROM [Scans] WHERE [Profile]='"+profile+"'", profileconn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
					rstProfile.MoveFirst();
					// The EOF test is taken before Close, because after closing the recordset its
					// state can no longer be read.
					bool profileFound=!rstProfile.EOF;
					rstProfile.Close();
					profileconn.Close();
					if(!profileFound)
					{
						missingProfile=profile;
						missingType="profile";
						// missingProfile and missingType must be set before this call, since
						// MessageThread picks the message from missingType. Invoke waits until the
						// box has been shown and closed.
						AppPlugIn.AppCtrl.Invoke(OnDelegateShowMessageBox);
						return "";
					}
				}
				catch (Exception ex)
				{
					GFILog.LogEntry(GFILogType.Error, "An error occured while validating Profile : "+ex.Message);
				}
			}
			filter.SelectTab("tabCompare");
			// The standard value is read from tabCompare, so the tab switch here must come after
			// profile and target were read from tabGeneral.
			string standardString= filter.GetProperty("standard",true);
			bool hasStandard = false;
			if(standardString!=null && standardString.Length>0)
				hasStandard = true; 

			if(target!=null && target.Trim().Length>0 && !hasStandard)
			{
				string targetsList=target;
				// The target field can hold several targets separated by semicolons.
				string[] targets=targetsList.Split(';');
				bool validTarget=false;
				// One target with scans is enough to pass: for "hostA;hostB" with only hostA
				// scanned, the check passes and the fragment still lists both targets. A query
				// error for one target is logged and counts as not found.
				foreach(string curr in targets)
				{
					try
					{
						ADODB.ConnectionClass targetConn=new ADODB.ConnectionClass();
						targetConn.Open(m_sConnString , "" , "" , 0 );
						ADODB.Recordset rstTarget=new Recordset();
						rstTarget.Open("SELECT * FROM [Scans] WHERE [ScanTarget]='"+Format4Sql(curr)+"' AND [Profile]='"+profile+"'", targetConn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
						rstTarget.MoveFirst();
						if(!rstTarget.EOF)
							validTarget=true;
						rstTarget.Close();
						targetConn.Close();
					}
					catch (Exception ex)
					{
						GFILog.LogEntry(GFILogType.Error, "An error occured while validating ScanTarget : "+ex.Message);
					}
				}
				// The warning shows the whole target text, not the single target that failed.
				if(!validTarget)
				{
					missingTarget=target;	
					missingType="target";
					AppPlugIn.AppCtrl.Invoke(OnDelegateShowMessageBox);
					return "";
				}
				// The quotes are doubled before the semicolons are replaced, so the quotes added
				// by Replace stay single. "hostA;hostB" becomes " AND
				// ([Scans].[ScanTarget]='hostA' OR [Scans].[ScanTarget]='hostB')".
				target=Format4Sql(target).Replace(";","' OR [Scans].[ScanTarget]='");
				target=" AND ([Scans].[ScanTarget]='"+target;
				target+="')";
				strProfileQuery+=target;
			}
			return strProfileQuery;				
		}
		/// <summary>
		/// Scheduled profile/target fragment. A "repPlugIn" parent builds it from the schedule's
		/// general node with no database check. Any other parent uses the Filter overload with a
		/// null plugin, which requires a non-empty m_sConnectionString, since an empty one would
		/// make that overload ask the null plugin for a connection string.
		/// </summary>
		private string GetTabGeneralProfileParam(ScheduleSettings schedSettings, string sDatabaseType, Filter m_filter,string parentId, string m_sConnectionString)
		{
			GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Collect profile/target parameters from Scheduled report");
			GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Parent is : "+parentId);
			string strProfileQuery="";

			// The prefix decides whether profile and target are stored in the schedule itself or
			// in the parent filter.
			if (parentId.StartsWith("repPlugIn"))
			{
				GFILog.LogEntry(GFILogType.Informational, "We are here 1");
				schedSettings.SetScheduledWorkingNode ("tabGeneral");
				string profile =schedSettings.GetProperty("profile");
			GfiLogging.GFILog.LogEntry(GFILogType.Informational, "profile "+profile);

				string target=schedSettings.GetProperty("scanTarget");
			GfiLogging.GFILog.LogEntry(GFILogType.Informational, "target"+target);

				//there is no verification for validity !!
				if(profile!=null && profile.Trim().Length>0)
					strProfileQuery = "[Scans].[Profile]='"+Format4Sql(profile)+"' ";
				
				// The same semicolon-to-OR expansion as the Filter overload, so "a;b" becomes two
				// OR'ed ScanTarget tests inside " AND (...)".
				if(target!=null && target.Trim().Length>0)
				{
					target=Format4Sql(target).Replace(";","' OR [Scans].[ScanTarget]='");
					target=" AND ([Scans].[ScanTarget]='"+target;
					target+="')";
					strProfileQuery+=target;
				}
				
			}
			else
			{
				// The parent filter path checks the database and can show the missing profile or
				// target warnings.
				strProfileQuery=GetTabGeneralProfileParam(null, m_filter, m_sConnectionString);
			}

			GFILog.LogEntry(GFILogType.Informational, "SCH:Profile/Target Params : "+strProfileQuery);
			return strProfileQuery;
		}
		/// <summary>
		/// called separatley because i should put that information on the upper level
		/// </summary>
		/// <returns></returns>
		public string GetLastComparesIdDataParam()
		{
			// Example: a snapshot of 57 gives "WHERE [Compares].[ComparesId]>57 ". Zero or -1
			// gives "", so no compares-id restriction is added. The value reflects the most recent
			// GenerateCompares run in this process, from any instance.
			if(lastComparesId>0)
				return "WHERE [Compares].[ComparesId]>"+lastComparesId.ToString()+" ";
			else
				return "";
		}

		/// <summary>
		/// Interactive data parameters. The result has four slots: [0] the general, period,
		/// scan-selection and profile fragments joined with AND; [1] the sort text or null; [2] the
		/// compare fragment or null; [3] the compares-id filter or null. Any exception is logged
		/// and returns null instead of the array.
		/// </summary>
		public string[] GetDataParam(AppPlugin.AppPlugIn p_appPlugIn, Filter filter)
		{
			try
			{
				// The compare fragment (index 3) is built before index 6, because building it runs
				// GenerateCompares, which updates the lastComparesId that index 6 reads.
				string[] strData=new string[7];
				strData[0]=GetTabGeneralDataParam(p_appPlugIn, filter);
				strData[4]=GetTabGeneralSortParam(p_appPlugIn, filter);
				strData[5]=GetTabGeneralProfileParam(p_appPlugIn, filter,"");
				strData[1]=GetTabPeriodDataParam(p_appPlugIn, filter);
				strData[2]=GetTabScanSelectionDataParam(p_appPlugIn, filter);
				strData[3]=GetTabCompareDataParam (p_appPlugIn, filter);
				strData[6]=GetLastComparesIdDataParam();
				
				int len=strData.Length;
				string []toReturn=new string[4];
				// Indices 0, 1, 2 and 5 are joined in index order; 3, 4 and 6 go to their own
				// slots below. Blank entries and "()" are dropped. Example: period "(P)" and
				// profile "[Scans].[Profile]='x' " give "(P) AND [Scans].[Profile]='x' ".
				for(int i=0;i<len;i++)
				{
					switch(i)
					{
						case 6:
							continue;
						case 4:
							continue;
						case 3:
							continue;
						default:
							// "()" is what FormatQueryString produces when no template is found
							// for a query, so an entry with that exact text adds nothing.
							if (strData[i]!=null && strData[i] !="()" && strData[i].Trim().Length!=0)
								if ( toReturn[0]!=null) {
									if (strData[i]!=null && strData[i].Length>0) toReturn[0]+= " AND "+strData[i];
								}
								else {
									if (strData[i]!=null && strData[i].Length>0) toReturn[0]=strData[i];
								}
							break;
					}
				}
				//set the sort parameters
				if(strData[4]!="")
					toReturn[1]=strData[4];
				else
					toReturn[1]=null;
				//set the compare parameters
				if (strData[3]!="" && strData[3]!="()")
					toReturn[2]=strData[3];
				else
					toReturn[2]=null;
				//set the deltas
				if(strData[6]!=null && strData[6].Trim().Length!=0)
					toReturn[3]=strData[6];
				else
					toReturn[3]=null;

				// The blank or "()" compare fragment and a blank sort become null, so callers can
				// test the slots for null.
				GFILog.LogEntry(GFILogType.Informational, "Complete String Returned :"+toReturn[0]);
				return toReturn;
			}
			catch(Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
				return null;
			}
		}

		/// <summary>
		/// Scheduled data parameters with the same four-slot result, but a different internal
		/// layout: 3 is sort, 4 profile, 5 compare, 6 compares id. Slots with nothing to add stay
		/// null, and a compare fragment of "()" is not dropped here.
		/// </summary>
		public string [] GetDataParam(AppPlugin.AppPlugIn p_appPlugIn, ScheduleSettings schedSettings, string m_sConnectionString, string sDatabaseType, Filter filter)
		{
			try
			{
				GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Getting data parameters for a Scheduled Report");
				string[] strData=new string[7];

				// The parentID prefix is handed to each getter, which decides between the
				// schedule's own nodes and the parent filter.
				string parentID=schedSettings.GetProperty("parentID");

				// This gives "" unless the parent is a filter plugin, because only those parents
				// carry general queries.
				strData[0]=GetTabGeneralDataParam(schedSettings, sDatabaseType, filter);
				strData[1]=GetTabPeriodDataParam(schedSettings, sDatabaseType, filter, parentID);
				strData[2]=GetTabScanSelectionDataParam(schedSettings, m_sConnectionString, sDatabaseType, filter, parentID);
				strData[3]=GetTabGeneralSortParam(schedSettings, sDatabaseType, filter, parentID);
				GFILog.LogEntry(GFILogType.Informational, "Finished calling GetTabGeneralSortParam function - Scheduled Report");

				strData[4]=GetTabGeneralProfileParam(schedSettings, sDatabaseType, filter, parentID, m_sConnectionString);
				GFILog.LogEntry(GFILogType.Informational, "Finished calling GetTabGeneralProfileParam function - Scheduled Report");

				strData[5]=GetTabCompareDataParam (schedSettings, sDatabaseType, filter, parentID);
				strData[6]=GetLastComparesIdDataParam();

				GFILog.LogEntry(GFILogType.Informational, "Finished calling data collecting functions - Scheduled Report");
				// Indices 0, 1, 2 and 4 are joined with AND in index order; 3, 5 and 6 go to their
				// own slots, as in the interactive overload but with the shifted indices.
				int len=strData.Length;
				string []toReturn=new string[4];
				for(int i=0;i<len;i++)
				{
					switch(i)
					{
						case 3:
							continue;
						case 5:
							continue;
						case 6:
							continue;
						default:
							if (strData[i]!=null && strData[i] !="()" && strData[i].Trim().Length!=0)
								if ( toReturn[0]!=null) {
									if (strData[i]!=null && strData[i].Length>0) toReturn[0]+= " AND "+strData[i];
								}
								else {
									if (strData[i]!=null && strData[i].Length>0) toReturn[0]=strData[i];
								}
							break;
					}
				}
				//set the sort parameters
				if(strData[3]!=null && strData[3].Trim().Length!=0)
					toReturn[1]=strData[3];
				//set the compare parameters
				if (strData[5]!=null && strData[5].Trim().Length!=0)
					toReturn[2]=strData[5];
				//set the deltas
				if(strData[6]!=null && strData[6].Trim().Length!=0)
					toReturn[3]=strData[6];

				// Logs the WHERE and sort slots; either may be null.
				GFILog.LogEntry(GFILogType.Informational, toReturn[0]);
				GFILog.LogEntry(GFILogType.Informational, toReturn[1]);
				return toReturn;
			}
			catch(Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
				return null;
			}
		}
		/// <summary>
		/// Nothing is saved because this plugin keeps no editable settings of its own.
		/// </summary>
		public void SaveData(Filter p_filter)
		{
		}

		/// <summary>
		/// Always passes, so the host never blocks on this plugin.
		/// </summary>
		public bool ValidateData( bool Silent )
		{
			return true;
		}
				
		/// <summary>
		/// No settings are loaded; the parameters are read from the filter each time they are
		/// requested.
		/// </summary>
		public void LoadData(AppPlugin.AppPlugIn p_appPlugIn , Filter p_filter) 
		{
		}
        

		/// <summary>
		/// Messages from the host are ignored.
		/// </summary>
		public void ProcessMessage(string p_strMessage, params object[] list) 
		{
		}
		#endregion

		#region util
		/// <summary>
		/// Puts strings in the filters
		/// </summary>
		/// <param name="p_bPerScan">if it is filtered against the scan</param>
		/// <param name="p_strQuery">database field to look</param>
		/// <param name="p_strCondition">Diacard ??</param>
		/// <param name="p_strValue">Discard ??</param>
		/// <param name="p_strOperator">Diacard ??</param>
		/// <param name="p_filterQuery">Diacard ??</param>
		/// <param name="strLBrackets">Diacard ??</param>
		/// <param name="strRBrackets">Diacard ??</param>
		/// <returns>the formatted query string</returns>
		private string FormatQueryString(bool p_bPerScan, string p_strQuery,  string p_strCondition, string p_strValue, string p_strOperator, FilterQuery p_filterQuery, string strLBrackets, string strRBrackets, string sDatabaseType)
		{
            // Looks up the query named p_strQuery and its condition in the filter query
            // definitions, and returns null when either is missing; callers skip null. The bracket
            // arguments take no part in building the result.
            if (!p_filterQuery.MoveToQuery(p_strQuery)) return null;
			if (!p_filterQuery.MoveToCondition(p_strCondition)) return null;
			// Remains null if no template property is found, and then the result comes out as
			// "()", with the operator in front when there is one.
			string strSqlQuery=null;
			if(p_bPerScan)
				strSqlQuery = p_filterQuery.GetConditionProperty("TestScanSQL");
			// The per-scan template is tried first only when p_bPerScan is true. A missing or
			// empty TestScanSQL falls back to the database-specific choice below.
			if(!p_bPerScan || strSqlQuery==null || strSqlQuery.Length==0)
			{
				GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Getting TestSQL for query <{0}> with condition <{1}> on value <{2}>...", p_strQuery, p_strCondition, p_strValue);
				//There were no account for the MSSQLCondition in the original code(2.0.0.655)
				//With the new framework cs file, we should comply to this
				
				string whichProperty="";
				//I am doing this because the mschema and mssqlschema don't handle null values
				//If the MSSQLCondition property exists, try using it 
				if(sDatabaseType.Equals(_MsAccessId))
				{
					// The _MsAccessId database uses TestSQL directly.
					whichProperty="TestSQL";
					strSqlQuery=p_filterQuery.GetConditionProperty(whichProperty);
				}
				else
				{
					// Other databases prefer MSSqlCondition and fall back to TestSQL when it is
					// blank.
					whichProperty="MSSqlCondition";
					strSqlQuery=p_filterQuery.GetConditionProperty(whichProperty);
					if(strSqlQuery==null || strSqlQuery.Trim().Length==0)
						strSqlQuery=p_filterQuery.GetConditionProperty("TestSQL");
				}
			}
			// Example: operator "AND" and template "x=$value" give "AND (x=$value", which is
			// closed after substitution.
			if (p_strOperator != null && p_strOperator.Length>0) strSqlQuery = p_strOperator+" ("+strSqlQuery;
			else strSqlQuery = "("+strSqlQuery;
			// Brackets are escaped in three steps through a temporary "[[*" marker, so the "]"
			// escape does not touch brackets added by the "[" escape. "a[b]" becomes "a[[*b]",
			// then "a[[*b[]]", then "a[[]b[]]".
			p_strValue=p_strValue.Replace("[","[[*");
			p_strValue=p_strValue.Replace("]","[]]");
			p_strValue=p_strValue.Replace("[[*","[[]");
			// Quotes are doubled for the SQL literal; this step must come after the bracket steps,
			// and the "*" escape below must come after the "[[*" marker has been replaced.
			p_strValue=p_strValue.Replace("'","''");
			// *, % and # are wrapped in brackets so that a LIKE pattern treats them as literal
			// characters. Example: "50%" becomes "50[%]".
			p_strValue=p_strValue.Replace("*","[*]");
			p_strValue=p_strValue.Replace("%","[%]");
			p_strValue=p_strValue.Replace("#","[#]");

						
			// Every "$value" in the template is replaced, so a template may use the value more
			// than once.
			strSqlQuery=strSqlQuery.Replace("$value",p_strValue);
			strSqlQuery+=")";
			return strSqlQuery;
		}

		/// <summary>
		/// The same escaping as the value steps of FormatQueryString, for callers holding a value
		/// without a template.
		/// </summary>
		private string FormatQueryChars(string p_strValue)
		{
			p_strValue=p_strValue.Replace("[","[[*");
			p_strValue=p_strValue.Replace("]","[]]");
			p_strValue=p_strValue.Replace("[[*","[[]");
			p_strValue=p_strValue.Replace("'","''");
			p_strValue=p_strValue.Replace("*","[*]");
			p_strValue=p_strValue.Replace("%","[%]");
			p_strValue=p_strValue.Replace("#","[#]");
			return p_strValue;
		}

		#region customized getters
		/// <summary>
		/// Turns every query on the general tab into SQL through FormatQueryString and joins the
		/// pieces with no separator; each piece already carries its own operator. Example: "(A)"
		/// and "AND (B)" give "((A)AND (B))". The outer parentheses are added only when more than
		/// one piece is non-empty.
		/// </summary>
		private string GetTabGeneralDataParam(AppPlugin.AppPlugIn m_appPlugIn, reporterCRMI.Filter m_filter)
		{
			string strQuery="";
			int ssss=0;
			m_filter.SelectTab ("tabGeneral");
			
			Framework m_Framework=new Framework ();
			// The query definitions are loaded from pluginCfg's filter queries file on every call.
			m_Framework.SetXMLFileName (pluginCfg.FilterQueriesFile);
			FilterQuery filterQuery =m_Framework.LNSSFilterQuery;
			
			bool more=m_filter.MoveFirstQuery();
            
			while (more)
			{
				bool bPerScan=false;
				// A missing or non-boolean perscan value is treated as false.
				try{bPerScan=Convert.ToBoolean(m_filter.GetQueryProperty("perscan"));}
				catch{}

				// The value argument is the property read with a null name. The database type
				// comes from the host plugin, so this overload needs a non-null m_appPlugIn.
				string strFormattedString = FormatQueryString(bPerScan, m_filter.GetQueryProperty("name"),  m_filter.GetQueryProperty("stringcondition"), m_filter.GetQueryProperty(null), m_filter.GetQueryProperty("operator"), filterQuery, m_filter.GetQueryProperty("lbracket"), m_filter.GetQueryProperty("rbracket"), m_appPlugIn.GetDatabaseType());
				if( strFormattedString != null && strFormattedString.Length>0)
				{
					strQuery += strFormattedString;				
					ssss++;
				}
				more=m_filter.MoveNextQuery();
			}

			// ssss counts the non-empty pieces; a single piece is returned without the extra
			// parentheses.
			if(ssss>1)
				strQuery="("+strQuery+")";
			return strQuery;
		}
		/// <summary>
		/// Scheduled general queries. Only a parent whose id starts with "filterPlugIn" carries
		/// queries, and they are read from m_filter with the given database type; other parents
		/// give "".
		/// </summary>
		private string GetTabGeneralDataParam(reporterCRMI.ScheduleSettings schedSettings, string sDatabaseType, Filter m_filter)
		{
			string parentID=schedSettings.GetProperty("parentID");
			// The prefix is compared case-sensitively with StartsWith.
			if (parentID.StartsWith("filterPlugIn"))
			{
				string strQuery="";
				m_filter.SelectTab ("tabGeneral");
			
				Framework m_Framework=new Framework ();
				m_Framework.SetXMLFileName (pluginCfg.FilterQueriesFile);
				FilterQuery filterQuery =m_Framework.LNSSFilterQuery;
			
				bool more=m_filter.MoveFirstQuery();
				int queriesInFilter = 0;
				while (more)
				{
					bool bPerScan=false;
					try{bPerScan=Convert.ToBoolean(m_filter.GetQueryProperty("perscan"));}
					catch{}

					string strFormattedString = FormatQueryString(	bPerScan,
						m_filter.GetQueryProperty("name"),
						m_filter.GetQueryProperty("stringcondition"),
						m_filter.GetQueryProperty(null),
						m_filter.GetQueryProperty("operator"),
						filterQuery,
						m_filter.GetQueryProperty("lbracket"),
						m_filter.GetQueryProperty("rbracket"),
						sDatabaseType);

					if( strFormattedString!=null && strFormattedString.Length>0)
					{
						strQuery += strFormattedString;			
						queriesInFilter++;
					}
					more=m_filter.MoveNextQuery();
				}
			
				if(queriesInFilter > 1)
					strQuery = "("+strQuery+")";
				
				return strQuery;
			}
			//if it is not a filterplugin it does not contain filter - means it is custom
			else
			{
				return "";
			}
			
		}
		/// <summary>
		/// Scheduled sort text. A "repPlugIn" parent reads the same fields from the schedule's
		/// general node and builds the same ASC/DESC text as the Filter overload; any other parent
		/// uses that overload with the parent filter.
		/// </summary>
		private string GetTabGeneralSortParam(reporterCRMI.ScheduleSettings schedSettings, string sDatabaseType, Filter m_filter, string parentId)
		{
			GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Collect sort parameters from Scheduled report");
			// For other parents the sort text comes from the filter, which needs no host plugin.
			if (parentId.StartsWith("repPlugIn"))
			{
				string strSortOrder = "";
				schedSettings.SetScheduledWorkingNode ("tabGeneral");
				string selectedSortField = schedSettings.GetProperty("selectedSortField");
				string strSortDirection = schedSettings.GetProperty("sortDirection");
				if(selectedSortField!=null && selectedSortField.Trim().Length>0 && strSortDirection!=null && strSortDirection.Trim().Length>0)
				{
					strSortOrder+=selectedSortField;
					if(strSortDirection=="Ascending")
					{
						strSortOrder+=" ASC";
						strSortOrder=strSortOrder.Replace(",", " ASC,");
					}
					else if(strSortDirection=="Descending")
					{
						strSortOrder+=" DESC";
						strSortOrder=strSortOrder.Replace(",", " DESC,");
					}
				}
				string innerSelectedSortField = schedSettings.GetProperty("innerSelectedSortField");
				string innerSortDirection = schedSettings.GetProperty("innerSortDirection");

				string innerSortOrder="";
				if(innerSelectedSortField!=null && innerSelectedSortField.Trim().Length>0 && innerSortDirection!=null && innerSortDirection.Trim().Length>0)
				{
					innerSortOrder=" "+innerSelectedSortField;
					if(innerSortDirection=="Ascending")
					{
						innerSortOrder+=" ASC";
						innerSortOrder=innerSortOrder.Replace(",", " ASC,");
					}
					else if(innerSortDirection=="Descending")
					{
						innerSortOrder+=" DESC";
						innerSortOrder=innerSortOrder.Replace(",", " DESC,");
					}
				}
				if (innerSortOrder!="")
					strSortOrder=strSortOrder+", "+innerSortOrder;
				return strSortOrder;
			}
			else
				return GetTabGeneralSortParam(null, m_filter);
		}
		/// <summary>
		/// Builds the period predicate for an interactive filter on alternativeDateField, or on
		/// [Scans].[CreatedOn] when that is blank. The period value is sent as an OLE Automation
		/// number. SQL Server converts a datetime to float as days since 1900-01-01, two days after
		/// the 1899-12-30 origin of OLE Automation dates, so the non-_MsAccessId branches move the
		/// value back two days first.
		/// </summary>
		private string GetTabPeriodDataParam(AppPlugin.AppPlugIn m_appPlugIn, Filter m_filter)
		{
			// Read before tabPeriod is selected, and put into the SQL unescaped.
			string alternativeDateField=m_filter.GetProperty("alternativeDateField", false);
			if(alternativeDateField==null || alternativeDateField.Length==0)
				alternativeDateField="[Scans].[CreatedOn]";

			// Numbers are written with ci so the literal uses a dot decimal separator whatever the
			// machine locale.
			System.Globalization.CultureInfo ci=new System.Globalization.CultureInfo("en-US", false);
			string sDatabaseType =m_appPlugIn.GetDatabaseType();
			string strQuery="";
			m_filter.SelectTab("tabPeriod");

			// Convert.ToInt32 turns null into 0, so a missing selectedType acts as a relative
			// period. Non-numeric text throws, and GetDataParam then returns null.
			switch(Convert.ToInt32(m_filter.GetProperty("selectedType", true)))
			{
				case 0:
					{
						//Last ? Day, Days or Month
						int whichSelected=Convert.ToInt32(m_filter.GetProperty("relativeVal", true));
						// Relative periods use the clock at the moment the query is built, not
						// when the report runs.
						DateTime now=DateTime.Now;
						switch(whichSelected)
						{
							// A missing relativeVal also converts to 0 and lands here, selecting
							// today.
							case 0:
								// Today: both sides are reduced to whole days. Example: if now is
								// 45000.6, the _MsAccessId branch compares int(field) with 45000.
								// The other branch writes floor(44998.6), which is 44998, matching
								// rows whose datetime converts to 44998.x.
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+= "(int("+alternativeDateField+")=int("+now.ToOADate().ToString(ci)+"))";
								else
									strQuery+="(floor(cast("+alternativeDateField+" as float))=floor("+now.AddDays(-2).ToOADate().ToString(ci)+"))";
								break;
							// Yesterday: one day back for the _MsAccessId branch, three days back
							// (one plus the two-day shift) for the other branch.
							case 1:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="(int("+alternativeDateField+")=int("+now.AddDays(-1).ToOADate().ToString(ci)+"))";
								else
									strQuery+="(floor(cast("+alternativeDateField+" as float))=floor("+now.AddDays(-3).ToOADate().ToString(ci)+"))";
								break;
							// Seven days including today: the _MsAccessId branch compares whole
							// days from -6 to 0, the other from -8 to -2, which is the same window
							// after the shift.
							case 2:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((int("+alternativeDateField+")>=int("+now.AddDays(-6).ToOADate().ToString(ci)+")) AND (int("+alternativeDateField+")<=int("+now.ToOADate().ToString(ci)+")))";
								else
									strQuery+="((floor(cast("+alternativeDateField+" as float))>=floor("+now.AddDays(-8).ToOADate().ToString(ci)+")) AND (floor(cast("+alternativeDateField+" as float))<=floor("+now.AddDays(-2).ToOADate().ToString(ci)+")))";
								break;
							// Current month: datepart reads month and year from the numeric
							// literal; the two-day shift lets SQL Server read the literal as the
							// same date.
							case 3:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((datepart(\"m\", "+alternativeDateField+") = datepart(\"m\", "+now.ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", "+alternativeDateField+") = datepart(\"yyyy\", "+now.ToOADate().ToString(ci)+")))";
								else
									strQuery+="((datepart(\"m\", "+alternativeDateField+") = datepart(\"m\", "+now.AddDays(-2).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", "+alternativeDateField+") = datepart(\"yyyy\", "+now.AddDays(-2).ToOADate().ToString(ci)+")))";
								break;
							// Previous month: AddMonths(-1) moves the literal into the prior month
							// (clamping the day when needed) and rolls the year back after the
							// first month; only its month and year are compared.
							case 4:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((datepart(\"m\", "+alternativeDateField+") = datepart(\"m\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", "+alternativeDateField+") = datepart(\"yyyy\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")))";
								else
									strQuery+="((datepart(\"m\", "+alternativeDateField+") = datepart(\"m\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", "+alternativeDateField+") = datepart(\"yyyy\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")))";
								break;
							// An unknown relative value yields null, which GetDataParam drops from
							// the joined WHERE text.
							default:
								strQuery=null;
								break;
						}
					}
					break;
				// Single day: the _MsAccessId branch writes the stored number back with round-trip
				// formatting.
				case 1:
					//Single day
					if (sDatabaseType.Equals(_MsAccessId))
						strQuery+="(int("+alternativeDateField+")=int("+FormatOADate(m_filter.GetProperty("dayDate", true), ci)+"))";
					else
					{
						// The other branch parses the stored number, moves it back two days and
						// compares whole days with floor on both sides.
						DateTime parseDate=DateTime.FromOADate(Convert.ToDouble(m_filter.GetProperty("dayDate", true),ci));
						strQuery+="(floor(cast("+alternativeDateField+" as float))=floor("+parseDate.AddDays(-2).ToOADate().ToString(ci)+"))";
					}
					break;
				
				// Calendar month: one form for both dialects. monthMonth is zero-based, hence the
				// +1, and a non-numeric month or year throws on Convert.ToInt16.
				case 2:
					//Calendar Month
					int month=Convert.ToInt16(m_filter.GetProperty("monthMonth", true))+1;
					strQuery+="((datepart(\"m\", "+alternativeDateField+") = "+month.ToString()+") AND (datepart(\"yyyy\", "+alternativeDateField+") = "+Convert.ToInt16(m_filter.GetProperty("monthYear", true)).ToString()+"))";
					break;
				// Range: both ends are compared including the time of day, with no truncation to
				// whole days. The _MsAccessId branch uses the stored numbers, the other branch
				// shifts each end back two days.
				case 3:
					//From date to date
					if (sDatabaseType.Equals(_MsAccessId))
						strQuery+="(("+alternativeDateField+">="+FormatOADate(m_filter.GetProperty("rangeFirst", true), ci)+") AND ("+alternativeDateField+"<="+FormatOADate(m_filter.GetProperty("rangeLast", true), ci)+"))";
					else
					{
						strQuery+="(("+alternativeDateField+">="+DateTime.FromOADate(Convert.ToDouble(m_filter.GetProperty("rangeFirst", true),ci)).AddDays(-2).ToOADate().ToString(ci)+") AND ("+alternativeDateField+"<="+DateTime.FromOADate(Convert.ToDouble(m_filter.GetProperty("rangeLast", true), ci)).AddDays(-2).ToOADate().ToString(ci)+"))";
					}
					break;			
				// Any other period type, including the scan-based type 4, adds no date predicate;
				// scan selection is handled by GetTabScanSelectionDataParam.
				default:
					strQuery=null;
					break;
			}
			return strQuery;
		}
		
		/// <summary>
		/// Scheduled period predicate. A "repPlugIn" parent reads the schedule's tabPeriod node,
		/// any other parent reads the parent filter; both build on [Scans].[CreatedOn] with the
		/// same cases as the interactive builder. At the end every occurrence is replaced by a
		/// non-blank alternativeDateField.
		/// </summary>
		private string GetTabPeriodDataParam(reporterCRMI.ScheduleSettings schedSettings, string sDatabaseType, Filter filter, string parentID)
		{
			GfiLogging.GFILog.LogEntry(GFILogType.Informational, "Gets the Period Data for Scheduled Reports");
			string strQuery="";
			
			System.Globalization.CultureInfo ci=new System.Globalization.CultureInfo("en-US", false);

			string alternativeDateField;

			// The same prefix test as the other scheduled getters decides the data source.
			if (parentID.StartsWith("repPlugIn"))
			{
				// Read before the node moves to tabPeriod, so it comes from whichever node was
				// current at this point.
				alternativeDateField=schedSettings.GetProperty("alternativeDateField");

				schedSettings.SetScheduledWorkingNode ("tabPeriod");

				// A missing selectedType converts to 0; non-numeric text throws, and the scheduled
				// GetDataParam then returns null.
				switch(Convert.ToInt32(schedSettings.GetProperty("selectedType")))
				{
					
					case 0:
						//Last ? Day, Days or Month
						int whichSelected=Convert.ToInt32(schedSettings.GetProperty("relativeVal"));
						DateTime now=DateTime.Now;
						switch(whichSelected)
						{
							case 0:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+= "(int([Scans].[CreatedOn])=int("+now.ToOADate().ToString(ci)+"))";
								else
									strQuery+="(floor(cast([Scans].[CreatedOn] as float))=floor("+now.AddDays(-2).ToOADate().ToString(ci)+"))";
								break;
							case 1:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="(int([Scans].[CreatedOn])=int("+now.AddDays(-1).ToOADate().ToString(ci)+"))";
								else
									strQuery+="(floor(cast([Scans].[CreatedOn] as float))=floor("+now.AddDays(-3).ToOADate().ToString(ci)+"))";
								break;
							case 2:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((int([Scans].[CreatedOn])>=int("+now.AddDays(-6).ToOADate().ToString(ci)+")) AND (int([Scans].[CreatedOn])<=int("+now.ToOADate().ToString(ci)+")))";
								else
									strQuery+="((floor(cast([Scans].[CreatedOn] as float))>=floor("+now.AddDays(-8).ToOADate().ToString(ci)+")) AND (floor(cast([Scans].[CreatedOn] as float))<=floor("+now.AddDays(-2).ToOADate().ToString(ci)+")))";
								break;
							case 3:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.ToOADate().ToString(ci)+")))";
								else
									strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddDays(-2).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddDays(-2).ToOADate().ToString(ci)+")))";
								break;
							case 4:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")))";
								else
									strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")))";
								break;
							default:
								strQuery=null;
								break;
						}
						break;
					case 1:
						//Single day
						if (sDatabaseType.Equals(_MsAccessId))
							strQuery+="(int([Scans].[CreatedOn])=int("+FormatOADate(schedSettings.GetProperty("dayDate"), ci)+"))";
						else
						{
							DateTime parseDate=DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("dayDate"),ci));
							strQuery+="(floor(cast([Scans].[CreatedOn] as float))=floor("+parseDate.AddDays(-2).ToOADate().ToString(ci)+"))";
					
						}
						break;
				
					case 2:
						//Calendar Month
						int month=Convert.ToInt16(schedSettings.GetProperty("monthMonth"))+1;
						strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = "+month.ToString()+") AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = "+Convert.ToInt16(schedSettings.GetProperty("monthYear")).ToString()+"))";
						break;
					case 3:
						//From date to date
						if (sDatabaseType.Equals(_MsAccessId))
							strQuery+="(([Scans].[CreatedOn]>="+FormatOADate(schedSettings.GetProperty("rangeFirst"), ci)+") AND ([Scans].[CreatedOn]<="+FormatOADate(schedSettings.GetProperty("rangeLast"), ci)+"))";
						else
						{
							strQuery+="(([Scans].[CreatedOn]>="+DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("rangeFirst"),ci)).AddDays(-2).ToOADate().ToString(ci)+") AND ([Scans].[CreatedOn]<="+DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("rangeLast"), ci)).AddDays(-2).ToOADate().ToString(ci)+"))";
						}
						break;			
					default:
						strQuery=null;
						break;
				}
			}
			else
			{
				// For filter parents the field is read with the false argument before tabPeriod is
				// selected, matching the interactive builder.
				alternativeDateField=filter.GetProperty("alternativeDateField", false);

				filter.SelectTab("tabPeriod");

				// The same case layout as the schedule branch, reading the parent filter's period
				// tab.
				switch(Convert.ToInt32(filter.GetProperty("selectedType", true)))
				{
					case 0:
						//Last ? Day, Days or Month
						int whichSelected=Convert.ToInt32(filter.GetProperty("relativeVal", true));
						DateTime now=DateTime.Now;
						switch(whichSelected)
						{
							case 0:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+= "(int([Scans].[CreatedOn])=int("+now.ToOADate().ToString(ci)+"))";
								else
									strQuery+="(floor(cast([Scans].[CreatedOn] as float))=floor("+now.AddDays(-2).ToOADate().ToString(ci)+"))";
								break;
							case 1:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="(int([Scans].[CreatedOn])=int("+now.AddDays(-1).ToOADate().ToString(ci)+"))";
								else
									strQuery+="(floor(cast([Scans].[CreatedOn] as float))=floor("+now.AddDays(-3).ToOADate().ToString(ci)+"))";
								break;
							case 2:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((int([Scans].[CreatedOn])>=int("+now.AddDays(-6).ToOADate().ToString(ci)+")) AND (int([Scans].[CreatedOn])<=int("+now.ToOADate().ToString(ci)+")))";
								else
									strQuery+="((floor(cast([Scans].[CreatedOn] as float))>=floor("+now.AddDays(-8).ToOADate().ToString(ci)+")) AND (floor(cast([Scans].[CreatedOn] as float))<=floor("+now.AddDays(-2).ToOADate().ToString(ci)+")))";
								break;
							case 3:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.ToOADate().ToString(ci)+")))";
								else
									strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddDays(-2).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddDays(-2).ToOADate().ToString(ci)+")))";
								break;
							case 4:
								if (sDatabaseType.Equals(_MsAccessId))
									strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")))";
								else
									strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")))";
								break;
							default:
								strQuery=null;
								break;
						}
						break;
					case 1:
						//Single day
						if (sDatabaseType.Equals(_MsAccessId))
							strQuery+="(int([Scans].[CreatedOn])=int("+FormatOADate(filter.GetProperty("dayDate", true), ci)+"))";
						else
						{
							DateTime parseDate=DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("dayDate", true),ci));
							strQuery+="(floor(cast([Scans].[CreatedOn] as float))=floor("+parseDate.AddDays(-2).ToOADate().ToString(ci)+"))";
						}
						break;
				
					case 2:
						//Calendar Month
						int month=Convert.ToInt16(filter.GetProperty("monthMonth", true))+1;
						strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = "+month.ToString()+") AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = "+Convert.ToInt16(filter.GetProperty("monthYear", true)).ToString()+"))";
						break;
					case 3:
						//From date to date
						if (sDatabaseType.Equals(_MsAccessId))
							strQuery+="(([Scans].[CreatedOn]>="+FormatOADate(filter.GetProperty("rangeFirst", true), ci)+") AND ([Scans].[CreatedOn]<="+FormatOADate(filter.GetProperty("rangeLast", true), ci)+"))";
						else
						{
							
							strQuery+="(([Scans].[CreatedOn]>="+DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("rangeFirst", true),ci)).AddDays(-2).ToOADate().ToString(ci)+") AND ([Scans].[CreatedOn]<="+DateTime.FromOADate(Convert.ToDouble(filter.GetProperty("rangeLast", true), ci)).AddDays(-2).ToOADate().ToString(ci)+"))";
						}
						break;			
					default:
						strQuery=null;
						break;
				}
			}

			// Substitution is done only when a predicate was built and the alternative field is
			// non-blank. Example: with "[T].[D]" every "[Scans].[CreatedOn]" in the predicate
			// becomes "[T].[D]".
			if(strQuery!=null && alternativeDateField!=null && alternativeDateField.Trim().Length!=0)
			{
				GFILog.LogEntry(GFILogType.Informational, "Using alternative datetime field : "+alternativeDateField);
				strQuery=strQuery.Replace("[Scans].[CreatedOn]", alternativeDateField);
			}

			return strQuery;
		}
		
		
		/// <summary>
		/// translate to the states the compare type. The index is conforming the compare types
		/// </summary>
		/// <param name="compareType"></param>
		/// <returns></returns>
		private static int CompareSectionStrToInt(string compareType)
		{
			// Maps each compare section name to the CompareType number used in the Compares table,
			// 2 to 30. Example: "ctUsers;ctShares" gives "IN (1, 2,7)".
			switch(compareType)
			{
				case "ctUsers":
					return 2;
				case "ctGroups":
					return 3;
				case "ctTCPPorts":
					return 4;
				case "ctUDPPorts":
					return 5;
				case "ctServices":
					return 6;
				case "ctShares":
					return 7;
				case "ctTransports":
					return 8;
				case "ctNames":
					return 9;
				case "ctRegistry":
					return 10;
				case "ctBackdoors":
					return 11;
				case "ctCGIAbuses":
					return 12;
				case "ctDNSAlerts":
					return 13;
				case "ctFTPAlerts":
					return 14;
				case "ctHotfixes":
					return 15;
				case "ctInfoAlerts":
					return 16;
				case "ctMailAlerts":
					return 17;
				case "ctMiscAlerts":
					return 18;
				case "ctNetBIOSAlerts":
					return 19;
				case "ctRegistryAlerts":
					return 20;
				case "ctRPCAlerts":
					return 21;
				case "ctRPCServices":
					return 22;
				case "ctSecurityAudit":
					return 23;
				case "ctMissingHotfixes":
					return 24;
				case "ctServiceAlerts":
					return 25;
				case "ctPasswordPolicy":
					return 26;
				case "ctUSBDevices":
					return 27;
				case "ctApplications":
					return 28;	
				case "ctIisAudit":
					return 29;
				case "ctVulnerabilityLevel":
					return 30;

			}
			// An unknown name maps to 1, and the selection strings always include 1 anyway.
			return 1;//something wrong
		}
		/// <summary>
		/// Interactive compare fragment: isScheduled false shows the progress dialog, and
		/// forLastDays 0 takes the date window from the filter's period tab.
		/// </summary>
		private string GetTabCompareDataParam(AppPlugin.AppPlugIn m_appPlugIn, reporterCRMI.Filter m_filter)
		{
			return GetCompareSelection(m_filter, false, 0, m_appPlugIn.GetDatabaseType());
		}
		/// <summary>
		/// Scheduled compare fragment. A "repPlugIn" parent uses the schedule-based generator; any
		/// other parent uses the filter-based one with isScheduled true, so the comparisons run
		/// synchronously.
		/// </summary>
		private string GetTabCompareDataParam(reporterCRMI.ScheduleSettings schedSettings, string sDatabaseType, Filter m_filter, string parentId)
		{
			string strQuery="";
			// Either path runs comparisons as a side effect before returning the fragment.
			if (parentId.StartsWith("repPlugIn"))
				strQuery=GetCompareSelectionScheduled(schedSettings, m_filter, sDatabaseType);
			else
				strQuery=GetCompareSelection(m_filter, true, 0, sDatabaseType);
			return strQuery;
		}
		/// <summary>
		/// Builds the session predicate for an interactive filter, but only when the period type is
		/// 4. The session list is the newest scan's session when useLastScan is true, otherwise the
		/// comma-separated scanSession list. Each session is checked against the Scans table; at
		/// the first unknown one a warning is shown and the loop stops.
		/// </summary>
		private string GetTabScanSelectionDataParam(AppPlugin.AppPlugIn m_appPlugIn, reporterCRMI.Filter m_filter)
		{
			//Get InnerSQLConnectionString from LNSSConnectString file
			PluginSettings pSettings = new PluginSettings(null, pluginCfg.ConnectionStringFile);
			string sInnerSqlConnectString = pSettings.ConnectionString;
		
			string strQuery="";
			try
			{
				m_filter.SelectTab("tabPeriod");
				// Any period type other than 4 gives "", so no session restriction is added.
				int whichSelected=Convert.ToInt32(m_filter.GetProperty("selectedType", true));
				if(whichSelected!=4) //or it is select p scan or is nothing
					return strQuery;
				
				m_filter.SelectTab("tabScanSelection");
				string selectedScans="";
				// Convert.ToBoolean accepts "True"/"False" in any letter case; other non-blank
				// text throws and is logged by the catch, and the method then returns "".
				string uselastscan=m_filter.GetProperty("useLastScan", true);
				if(uselastscan!=null && uselastscan.Length>0 && Convert.ToBoolean(uselastscan))
				{
					// The host's connection string is used here, not the inner connection string
					// read above.
					string sConnectString = m_appPlugIn.GetConnectionString();
					sInnerSqlConnectString=sConnectString;
					GFILog.LogEntry(GFILogType.Informational, "Setting inner connection string.");
					ADODB.ConnectionClass conn=new ADODB.ConnectionClass();
					conn.Open(sConnectString, "", "", 0);									
					ADODB.Recordset rstScans=new Recordset();
					rstScans.Open("Select * From Scans ORDER By [CreatedOn] Desc", conn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
					rstScans.MoveFirst();
					if(!rstScans.EOF)
						selectedScans=rstScans.Fields["Session"].Value.ToString();
					else
						selectedScans="";		
					rstScans.Close();
					conn.Close();
				}
				else
				{
					// The same comma-separated session list that GenerateCompares uses to narrow
					// the sessions it pairs.
					selectedScans=m_filter.GetProperty("scanSession", true);
				}
				// Example: "3,9" gives "([Scans].[Session]='3' OR [Scans].[Session]='9')".
				if(selectedScans!=null && selectedScans.Length>0)
				{
					string sConnectString = m_appPlugIn.GetConnectionString();
					sInnerSqlConnectString=sConnectString;
					ADODB.ConnectionClass conn=new ADODB.ConnectionClass();
					conn.Open(sConnectString, "", "", 0);									
					ADODB.Recordset rstScans=new Recordset();
					rstScans.Open("Select * From Scans ORDER By [CreatedOn] Desc", conn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
					// Entries are used as split, so surrounding spaces stay part of each entry and
					// of the check.
					string[] chosenSessions=selectedScans.Split(",".ToCharArray());
					strQuery="(";
					bool sessionFound=false;
					foreach(string curr in  chosenSessions)
					{
						sessionFound=false;
						// The OR term is written before the existence check, so a missing session
						// is still part of the fragment.
						strQuery+="[Scans].[Session]='"+Format4Sql(curr)+"' OR ";
						// The existence check scans the recordset from its first row for each
						// chosen session and compares the Session text exactly.
						rstScans.MoveFirst();
						while(!rstScans.EOF)
						{
							string scanSession=rstScans.Fields["Session"].Value.ToString();
							if(scanSession==curr)
							{
								sessionFound=true;
								break;
							}
							rstScans.MoveNext();
						}
						if(!sessionFound)
						{
							missingScanId=curr;	
							missingType="scanId";
							AppPlugIn.AppCtrl.Invoke(OnDelegateShowMessageBox);
							// Stops at the first missing session, so only one warning is shown and
							// later sessions are left out of the fragment.
							break;
						}
					}						
					rstScans.Close();
					conn.Close();
					// Removing the last four characters strips the trailing " OR " left by the
					// loop.
					strQuery=strQuery.Remove( strQuery.Length-4, 4);
					strQuery+=")";
				}
			}
			catch(Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
			}
			return strQuery;
		}
		/// <summary>
		/// Scheduled session predicate. It has the same structure as the interactive overload, but
		/// no existence check and no warnings, and it uses the m_sConnectionString passed in for
		/// the last-scan lookup. A "repPlugIn" parent reads the schedule's nodes; any other parent
		/// reads the parent filter's tabs.
		/// </summary>
		private string GetTabScanSelectionDataParam(reporterCRMI.ScheduleSettings schedSettings, string m_sConnectionString, string sDatabaseType, Filter filter, string parentID)
		{
			string strQuery="";

			try
			{
				// The same prefix test as the other scheduled getters.
				if (parentID.StartsWith("repPlugIn"))
				{
					schedSettings.SetScheduledWorkingNode("tabPeriod");
					int whichSelected=Convert.ToInt32(schedSettings.GetProperty("selectedType"));
					if(whichSelected!=4) //or it is select p scan or is nothing
						return strQuery;
				
					schedSettings.SetScheduledWorkingNode("tabScanSelection");
					string selectedScans="";
					string uselastscan=schedSettings.GetProperty("useLastScan");
					if(uselastscan!=null && uselastscan.Length>0 && Convert.ToBoolean(uselastscan))
					{
						ADODB.ConnectionClass conn=new ADODB.ConnectionClass();
						conn.Open(m_sConnectionString, "", "", 0);									
						ADODB.Recordset rstScans=new Recordset();
						rstScans.Open("Select * From Scans ORDER By [CreatedOn] Desc", conn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
						rstScans.MoveFirst();
						if(!rstScans.EOF)
							selectedScans=rstScans.Fields["Session"].Value.ToString();
						else
							selectedScans="";		
						rstScans.Close();
						conn.Close();
					}
					else
					{
						selectedScans=schedSettings.GetProperty("scanSession");
					}
					// Each entry becomes an OR term, and the trailing " OR " is removed as in the
					// interactive overload.
					if(selectedScans!=null && selectedScans.Length>0)
					{
						string[] chosenSessions=selectedScans.Split(",".ToCharArray());
						strQuery="(";
						foreach(string curr in  chosenSessions)
						{
							// Format4Sql only doubles quotes, which is enough because the session
							// is compared as a plain string literal.
							strQuery+="[Scans].[Session]='"+Format4Sql(curr)+"' OR ";
						}						
						strQuery=strQuery.Remove( strQuery.Length-4, 4);
						strQuery+=")";
					}
				}
				else
				{
					filter.SelectTab("tabPeriod");
					int whichSelected=Convert.ToInt32(filter.GetProperty("selectedType", true));
					if(whichSelected!=4) //or it is select p scan or is nothing
						return strQuery;
				
					filter.SelectTab("tabScanSelection");
					string selectedScans="";
					string uselastscan=filter.GetProperty("useLastScan", true);
					if(uselastscan!=null && uselastscan.Length>0 && Convert.ToBoolean(uselastscan))
					{
						ADODB.ConnectionClass conn=new ADODB.ConnectionClass();
						conn.Open(m_sConnectionString, "", "", 0);									
						ADODB.Recordset rstScans=new Recordset();
						rstScans.Open("Select * From Scans ORDER By [CreatedOn] Desc", conn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
						rstScans.MoveFirst();
						if(!rstScans.EOF)
							selectedScans=rstScans.Fields["Session"].Value.ToString();
						else
							selectedScans="";		
						rstScans.Close();
						conn.Close();
					}
					else
					{
						selectedScans=filter.GetProperty("scanSession", true);
					}
					if(selectedScans!=null && selectedScans.Length>0)
					{
						string[] chosenSessions=selectedScans.Split(",".ToCharArray());
						strQuery="(";
						foreach(string curr in  chosenSessions)
						{
							strQuery+="[Scans].[Session]='"+Format4Sql(curr)+"' OR ";
						}						
						strQuery=strQuery.Remove( strQuery.Length-4, 4);
						strQuery+=")";
					}
				}
			}
			catch(Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
			}
			return strQuery;
		}
		/// <summary>
		/// Handler behind OnDelegateShowMessageBox; it runs on the UI thread through Control.Invoke
		/// and shows one warning chosen by missingType. Any other missingType value shows nothing.
		/// </summary>
		private void MessageThread()
		{
			// The module is set on every call, because m_resStrings may have been switched
			// elsewhere.
			m_resStrings.SetModule("LoadReport");				
			// Each case formats the matching missing* value into its resource string under the
			// caption IDS_RepCenter.
			switch(missingType)
			{
				case "scanId":
					MessageBox.Show(m_resStrings.GetFormatedString("IDS_MissingScan", missingScanId), m_resStrings.GetString("IDS_RepCenter"),MessageBoxButtons.OK, MessageBoxIcon.Warning);					
					break;
				case "profile":
					MessageBox.Show(m_resStrings.GetFormatedString("IDS_MissingProfile", missingProfile), m_resStrings.GetString("IDS_RepCenter"),MessageBoxButtons.OK, MessageBoxIcon.Warning);					
					break;
				case "target":
					MessageBox.Show(m_resStrings.GetFormatedString("IDS_MissingTarget", missingTarget), m_resStrings.GetString("IDS_RepCenter"),MessageBoxButtons.OK, MessageBoxIcon.Warning);					
					break;
			}			
		}
		/// <summary>
		/// Gets a custom sql query for the last scan selection.
		/// </summary>
		/// <returns>The quiery, or empty with failure</returns>
		public static string GetLastScanSelection(string sConnectionString)
		{
			// Returns "([Scans].[Session]='N')" for the newest scan by CreatedOn, using the given
			// connection string. It returns "" when there are no scans or an error occurs; errors
			// are logged.
			string strQuery="";
			string lastScanSelection="";
			try
			{
			    //Set the connection
				ADODB.ConnectionClass conn=new ADODB.ConnectionClass();
				conn.Open(sConnectionString, "", "", 0);									
				ADODB.Recordset rstScans=new Recordset();
				// As in the other last-scan lookups, the descending sort makes the first row the
				// newest scan.
				rstScans.Open("Select * From Scans ORDER By [CreatedOn] Desc", conn , CursorTypeEnum.adOpenDynamic , LockTypeEnum.adLockOptimistic , (int)CommandTypeEnum.adCmdText);
				rstScans.MoveFirst();
				if(!rstScans.EOF)
					lastScanSelection=rstScans.Fields["Session"].Value.ToString();
				else
					lastScanSelection="";
				rstScans.Close();
				conn.Close();
				
				// An empty session leaves the result "", so the caller adds no session
				// restriction.
				if(lastScanSelection!=null && lastScanSelection.Length>0)	
					strQuery="([Scans].[Session]='"+lastScanSelection+"')";
			}
			catch(Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
			}
			return strQuery;
		}
		/// <summary>
		/// Builds a whole-day window on strDateField for the last seven days (bLast7Days true) or
		/// the last thirty days (false), both including today. The non-_MsAccessId offsets include
		/// the two-day shift: -8..-2 for seven days and -31..-2 for thirty.
		/// </summary>
		public static string GetLastDaysSelection(bool bLast7Days, string sDatabaseType, string strDateField)
		{	
			string strQuery="";
			System.Globalization.CultureInfo ci=new System.Globalization.CultureInfo("en-US", false);
			// Despite the names, these two values are the start and end of today and serve both
			// the seven-day and the thirty-day windows.
			DateTime dateFromLast7Days=new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,0,0,0,0);
			DateTime dateToLast7Days=new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,23,59,59);
			if(bLast7Days)
			{
				// Seven days: the _MsAccessId branch compares int(field) between day numbers -6
				// and 0; int() of today's 23:59:59 is still today's day number.
				if (sDatabaseType.Equals(_MsAccessId))
					strQuery+="((int("+strDateField+")>=int("+dateFromLast7Days.AddDays(-6).ToOADate().ToString(ci.NumberFormat)+")) AND (int("+strDateField+")<=int("+dateToLast7Days.ToOADate().ToString(ci.NumberFormat)+")))";
				else
					strQuery+="((floor(cast("+strDateField+" as float))>=floor("+dateFromLast7Days.AddDays(-8).ToOADate().ToString(ci.NumberFormat)+")) AND (floor(cast("+strDateField+" as float))<=floor("+dateToLast7Days.AddDays(-2).ToOADate().ToString(ci.NumberFormat)+")))";
			}
			else
			{
				// Thirty days: -29 to 0 for the _MsAccessId branch, -31 to -2 for the other.
				if (sDatabaseType.Equals(_MsAccessId))
					strQuery+="((int("+strDateField+")>=int("+dateFromLast7Days.AddDays(-29).ToOADate().ToString(ci.NumberFormat)+")) AND (int("+strDateField+")<=int("+dateToLast7Days.ToOADate().ToString(ci.NumberFormat)+")))";
				else
					strQuery+="((floor(cast("+strDateField+" as float))>=floor("+dateFromLast7Days.AddDays(-31).ToOADate().ToString(ci.NumberFormat)+")) AND (floor(cast("+strDateField+" as float))<=floor("+dateToLast7Days.AddDays(-2).ToOADate().ToString(ci.NumberFormat)+")))";
			}
			return strQuery;
		}
		/// <summary>
		/// Period predicate on a caller-chosen field, used by GenerateCompares. It returns null for
		/// a null filter or an unparseable relativeVal, and "" for a selectedType other than "0" to
		/// "3", including the scan-based "4". Callers treat both results as "no date restriction".
		/// </summary>
		public static string GetCustomDateSelection(Filter m_filter, string strDateTimeField, string sDatabaseType)
		{
			string strQuery="";
			System.Globalization.CultureInfo ci=new System.Globalization.CultureInfo("en-US", false);

			int[] x={9};

			// A null filter returns null right away, before any tab is read.
			if(m_filter!=null)
				m_filter.SelectTab("tabPeriod");
			else
				return null;
			
			string strPeriodBase = "";
			// selectedType is compared as text, so only the exact strings "0" to "3" select a
			// case.
			string selectedType = m_filter.GetProperty("selectedType", true);
			switch(selectedType)
			{
				case "0":
					int selectedYear=DateTime.Now.Year;
					int selectedMonth=DateTime.Now.Month;
					int selectedDay=DateTime.Now.Day;
					int relativeVal=0;
					DateTime now=DateTime.Now;
					try
					{
						// Unlike the interactive parameter builder, a relativeVal that cannot be
						// parsed gives null here instead of a default.
						relativeVal=int.Parse(m_filter.GetProperty("relativeVal", true));
					}
					catch(Exception ex)
					{
						GFILog.LogEntry(GFILogType.Informational, "Could not parse relativeVal in the filter.");
						return null;
					}
					switch(relativeVal)
					{
						case 0:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+= "(int("+strDateTimeField+")=int("+now.ToOADate().ToString(ci)+"))";
							else
								strPeriodBase+="(floor(cast("+strDateTimeField+" as float))=floor("+now.AddDays(-2).ToOADate().ToString(ci)+"))";
							break;
						case 1:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+="(int("+strDateTimeField+")=int("+now.AddDays(-1).ToOADate().ToString(ci)+"))";
							else
								strPeriodBase+="(floor(cast("+strDateTimeField+" as float))=floor("+now.AddDays(-3).ToOADate().ToString(ci)+"))";
							break;
						case 2:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+="((int("+strDateTimeField+")>=int("+now.AddDays(-6).ToOADate().ToString(ci)+")) AND (int("+strDateTimeField+")<=int("+now.ToOADate().ToString(ci)+")))";
							else
								strPeriodBase+="((floor(cast("+strDateTimeField+" as float))>=floor("+now.AddDays(-8).ToOADate().ToString(ci)+")) AND (floor(cast("+strDateTimeField+" as float))<=floor("+now.AddDays(-2).ToOADate().ToString(ci)+")))";
							break;
						case 3:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+="((datepart(\"m\", "+strDateTimeField+") = datepart(\"m\", "+now.ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", "+strDateTimeField+") = datepart(\"yyyy\", "+now.ToOADate().ToString(ci)+")))";
							else
								strPeriodBase+="((datepart(\"m\", "+strDateTimeField+") = datepart(\"m\", "+now.AddDays(-2).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", "+strDateTimeField+") = datepart(\"yyyy\", "+now.AddDays(-2).ToOADate().ToString(ci)+")))";
							break;
						case 4:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+="((datepart(\"m\", "+strDateTimeField+") = datepart(\"m\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", "+strDateTimeField+") = datepart(\"yyyy\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")))";
							else
								strPeriodBase+="((datepart(\"m\", "+strDateTimeField+") = datepart(\"m\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", "+strDateTimeField+") = datepart(\"yyyy\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")))";
							break;
					}
					// A relativeVal outside 0 to 4 leaves strPeriodBase "" and so the whole result
					// is "".
					strQuery=strPeriodBase;
					break;
								
				// Same single-day forms as the interactive period builder, on strDateTimeField.
				case "1":
					if (sDatabaseType.Equals(_MsAccessId))
						strQuery+="(int("+strDateTimeField+")=int("+FormatOADate(m_filter.GetProperty("dayDate", true), ci)+"))";
					else
					{
						DateTime parseDate=DateTime.FromOADate(Convert.ToDouble(m_filter.GetProperty("dayDate", true),ci));
						strQuery+="(floor(cast("+strDateTimeField+" as float))=floor("+parseDate.AddDays(-2).ToOADate().ToString(ci)+"))";
					}
					break;
			
				case "2":
					// Zero-based month plus one, as elsewhere; non-numeric text throws and is
					// caught by the caller's try.
					int month=Convert.ToInt16(m_filter.GetProperty("monthMonth", true))+1;
					strQuery+="((datepart(\"m\", "+strDateTimeField+") = "+month.ToString()+") AND (datepart(\"yyyy\", "+strDateTimeField+") = "+Convert.ToInt16(m_filter.GetProperty("monthYear", true)).ToString()+"))";
					break;
				case "3":
					if (sDatabaseType.Equals(_MsAccessId))
						strQuery+="(("+strDateTimeField+">="+FormatOADate(m_filter.GetProperty("rangeFirst", true), ci)+") AND ("+strDateTimeField+"<="+FormatOADate(m_filter.GetProperty("rangeLast", true), ci)+"))";
					else
					{
						strQuery+="(("+strDateTimeField+">="+DateTime.FromOADate(Convert.ToDouble(m_filter.GetProperty("rangeFirst", true),ci)).AddDays(-2).ToOADate().ToString(ci)+") AND ("+strDateTimeField+"<="+DateTime.FromOADate(Convert.ToDouble(m_filter.GetProperty("rangeLast", true), ci)).AddDays(-2).ToOADate().ToString(ci)+"))";
					}
					break;
				// Any other type leaves "".
				default:
					break;
			}
			return strQuery;
		}
		/// <summary>
		/// Schedule-based period predicate on [Scans].[CreatedOn], used by
		/// GenerateComparesScheduled. It leaves the working node on tabPeriod, and unlike
		/// GetCustomDateSelection it returns null for unknown types.
		/// </summary>
		public static string GetCustomDateSelectionSchedule(ScheduleSettings schedSettings, string strDateTimeField, string sDatabaseType)
		{
			System.Globalization.CultureInfo ci=new System.Globalization.CultureInfo("en-US", false);
			schedSettings.SetScheduledWorkingNode("tabPeriod");
						
			string strQuery="";
			string strPeriodBase = "";
			// A missing selectedType or relativeVal converts to 0; non-numeric text throws, and
			// GetCompareSelectionScheduled catches and logs it.
			switch(Convert.ToInt32(schedSettings.GetProperty("selectedType")))
			{
				case 0:
					//Last ? Day, Days and Month
					int whichSelected=Convert.ToInt32(schedSettings.GetProperty("relativeVal"));
					DateTime now=DateTime.Now;
					switch(whichSelected)
					{
						case 0:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+= "(int([Scans].[CreatedOn])=int("+now.ToOADate().ToString(ci)+"))";
							else
								strPeriodBase+="(floor(cast([Scans].[CreatedOn] as float))=floor("+now.AddDays(-2).ToOADate().ToString(ci)+"))";
							break;
						case 1:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+="(int([Scans].[CreatedOn])=int("+now.AddDays(-1).ToOADate().ToString(ci)+"))";
							else
								strPeriodBase+="(floor(cast([Scans].[CreatedOn] as float))=floor("+now.AddDays(-3).ToOADate().ToString(ci)+"))";
							break;
						case 2:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+="((int([Scans].[CreatedOn])>=int("+now.AddDays(-6).ToOADate().ToString(ci)+")) AND (int([Scans].[CreatedOn])<=int("+now.ToOADate().ToString(ci)+")))";
							else
								strPeriodBase+="((floor(cast([Scans].[CreatedOn] as float))>=floor("+now.AddDays(-8).ToOADate().ToString(ci)+")) AND (floor(cast([Scans].[CreatedOn] as float))<=floor("+now.AddDays(-2).ToOADate().ToString(ci)+")))";
							break;
						case 3:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.ToOADate().ToString(ci)+")))";
							else
								strPeriodBase+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddDays(-2).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddDays(-2).ToOADate().ToString(ci)+")))";
							break;
						case 4:
							if (sDatabaseType.Equals(_MsAccessId))
								strPeriodBase+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddMonths(-1).ToOADate().ToString(ci)+")))";
							else
								strPeriodBase+="((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = datepart(\"yyyy\", "+now.AddDays(-2).AddMonths(-1).ToOADate().ToString(ci)+")))";
							break;
						default:
							// An unknown relative value sets null; it is copied into strQuery
							// below, so the caller adds no date restriction.
							strPeriodBase=null;
							break;
					}
					strQuery=strPeriodBase;
					break;
				case 1:
					//Single day
					if (sDatabaseType.Equals(_MsAccessId))
						strQuery+="(int([Scans].[CreatedOn])=int("+FormatOADate(schedSettings.GetProperty("dayDate"), ci)+"))";
					else
					{
						DateTime parseDate=DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("dayDate"),ci));
						strQuery+="(floor(cast([Scans].[CreatedOn] as float))=floor("+parseDate.AddDays(-2).ToOADate().ToString(ci)+"))";
					}
					break;
			
				case 2:
					//Calendar Month
					int month=Convert.ToInt16(schedSettings.GetProperty("monthMonth"))+1;
					strQuery+="((datepart(\"m\", [Scans].[CreatedOn]) = "+month.ToString()+") AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = "+Convert.ToInt16(schedSettings.GetProperty("monthYear")).ToString()+"))";
					break;
				case 3:
					//From date to date
					if (sDatabaseType.Equals(_MsAccessId))
						strQuery+="(([Scans].[CreatedOn]>="+FormatOADate(schedSettings.GetProperty("rangeFirst"), ci)+") AND ([Scans].[CreatedOn]<="+FormatOADate(schedSettings.GetProperty("rangeLast"), ci)+"))";
					else
					{
						strQuery+="(([Scans].[CreatedOn]>="+DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("rangeFirst"),ci)).AddDays(-2).ToOADate().ToString(ci)+") AND ([Scans].[CreatedOn]<="+DateTime.FromOADate(Convert.ToDouble(schedSettings.GetProperty("rangeLast"), ci)).AddDays(-2).ToOADate().ToString(ci)+"))";
					}
					break;
				// Any other period type, including 4, returns null.
				default:
					strQuery=null;
					break;
			}

			return strQuery;
		}
		/// <summary>
		/// Doubles single quotes for a quoted SQL literal, e.g. it's becomes it''s. It does not add
		/// the LIKE escapes that FormatQueryString applies.
		/// </summary>
		private static string Format4Sql(string s)
		{
			s=s.Replace("'","''");
			return s;
		}
		/// <summary>
		/// Parses the stored number with ci and writes it back with round-trip formatting, so the
		/// literal keeps the double's full precision and a dot decimal separator. Non-numeric text
		/// throws FormatException.
		/// </summary>
		private static string FormatOADate(string value, CultureInfo ci)
		{
			return Convert.ToDouble(value, ci).ToString("R", ci);
		}
		/// <summary>
		/// Returns the profile predicate, plus a single-target test when the compare tab has no
		/// standard reference scan. The result is null when no profile is set. The target is not
		/// split on semicolons, and a missing target becomes "[Scans].[ScanTarget]=''".
		/// </summary>
		public static string GetProfileTargetSelection(Filter filter)
		{
			string strQuery=null;
			System.Globalization.CultureInfo ci=new System.Globalization.CultureInfo("en-US", false);
			if(filter!=null)
				filter.SelectTab("tabGeneral");

			string userProfile=null;
			userProfile=filter.GetProperty("profile", true);
			// A non-empty profile marks a profile/target filter; without one the result stays
			// null.
			if(userProfile!=null && userProfile.Length!=0)//profile is selected - means it is profile/target grid
			{
				strQuery="[Scans].[Profile]='"+Format4Sql(userProfile)+"' ";
				string scanTarget=filter.GetProperty("scanTarget", true);
				filter.SelectTab("tabCompare");
				// standard is read from tabCompare, which stays selected after the call.
				string standard=filter.GetProperty("standard", true);
				//if it is not a standard filter
				if(standard==null || standard.Length==0)
					strQuery+=" AND [Scans].[ScanTarget]='"+(scanTarget==null ? "" : Format4Sql(scanTarget))+"'";
			}
			return strQuery;
		}
		/// <summary>
		/// Reports whether the filter names any compare sections. It throws ArgumentNullException
		/// for a null filter and leaves tabCompare selected.
		/// </summary>
		public static bool FilterHasCompare(Filter filter)
		{
			if(filter==null)
				throw new ArgumentNullException("filter can not be null.");
			
			filter.SelectTab("tabCompare");
			string compareString=null;
			// Any non-empty compareSections text counts as a compare, whether or not its names map
			// to known types.
			compareString=filter.GetProperty("compareSections", true);
			if(compareString==null || compareString.Length==0)
				return false;
			return true;
		}
		
		/// <summary>
		/// Scheduled compare fragment: "([CompareType] IN (1, ...) )" from the parent filter's
		/// compareSections, or "()" when there are none. When sections exist,
		/// GenerateComparesScheduled runs first. No [RightScanId] clause is added here, unlike
		/// GetCompareSelection.
		/// </summary>
		public static string GetCompareSelectionScheduled(ScheduleSettings schedSettings, Filter parentFilter, string sDatabaseType)
		{
			string strQuery="";
			try
			{
				parentFilter.SelectTab("tabCompare");
				string compareString=parentFilter.GetProperty("compareSections", true);
				string standard=parentFilter.GetProperty("standard", true);
				string stdDate=parentFilter.GetProperty("stdDateValue", true);
				string stdScan=parentFilter.GetProperty("stdScanId", true);

				if(compareString!=null && compareString.Length!=0)
				{
					// Type 1 is always included, and it is also the number that unknown section
					// names map to.
					strQuery="[CompareType] IN (1, ";
					// Sections are separated by semicolons; each one is mapped through
					// CompareSectionStrToInt.
					string []compareTypes=compareString.Split(';');
					for(int i=0;i<compareTypes.Length;i++)
					{
						if(i!=0)
							strQuery+=",";
						strQuery+=CompareSectionStrToInt(compareTypes[i]).ToString();
					}
					strQuery+=") ";
				}

				// Comparisons run only when sections were selected, so reports without compare
				// sections never open a comparison run.
				if(strQuery.Length!=0) 
				{
					GFILog.LogEntry(GFILogType.Informational, "Calling GenerateCompares for a schedule report, having the parent a default one");
					GenerateComparesScheduled(schedSettings, parentFilter, sDatabaseType);
				}
			}
			catch(Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
			}			
			// The result is always wrapped in parentheses, even after an error, so a failure gives
			// "()" or a partial list in parentheses.
			strQuery="("+strQuery+")";
			return strQuery;
		}
		/// <summary>
		/// Interactive compare fragment: the compare-type list plus " AND [RightScanId]=N" when a
		/// standard reference scan is set. The comparisons are run before it returns. Example:
		/// "ctUsers;ctGroups" with stdScanId 14 gives "([CompareType] IN (1, 2,3) AND
		/// [RightScanId]=14 )".
		/// </summary>
		public static string GetCompareSelection(Filter m_filter ,bool isScheduled, int forLastDays, string sDatabaseType)
		{
			string strQuery="";
			try
			{
				m_filter.SelectTab("tabCompare");
				
				string compareSections=m_filter.GetProperty("compareSections", true);
				string standard=m_filter.GetProperty("standard", true);
				string stdDate=m_filter.GetProperty("stdDateValue", true);
				string stdScan=m_filter.GetProperty("stdScanId", true);

				if(compareSections!=null && compareSections.Length!=0 )
				{
					strQuery="[CompareType] IN (1, ";
					string []compareTypes=compareSections.Split(';');
					for(int i=0;i<compareTypes.Length;i++)
					{
						if(i!=0)
							strQuery+=",";
						strQuery+=CompareSectionStrToInt(compareTypes[i]).ToString();
					}
					strQuery+=")";
				}
				// A non-numeric stdScanId throws at Int32.Parse; the catch logs it and the
				// comparisons are not started.
				if(standard!=null && standard.Length!=0  )//Compare with Standard Scan
				{
					strQuery=strQuery+" AND [RightScanId]="+Int32.Parse(stdScan).ToString()+" ";
				}

				// GenerateCompares runs before the caller reads lastComparesId, so the compares-id
				// filter then covers exactly this run's new rows.
				if(strQuery.Length!=0) 
				{
					GFILog.LogEntry(GFILogType.Informational, "Calling GenerateCompares");
					GenerateCompares(m_filter, isScheduled, forLastDays, sDatabaseType);
				}
			}
			catch(Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
			}			
			// Parentheses are added in every case, so an empty selection comes back as "()", which
			// GetDataParam turns into null.
			strQuery="("+strQuery+")";
			return strQuery;
		}


		
	
		#endregion
		#endregion
		/// <summary>
		/// The value shown by the matching warning; each validator sets its own field together with
		/// missingType just before invoking the event.
		/// </summary>
		private string  missingScanId;
		private string missingProfile;
		private string missingTarget;
		/// <summary>
		/// Selects the warning in MessageThread: "scanId", "profile" or "target". It starts as ""
		/// (no warning) and keeps its last value after a warning has been shown.
		/// </summary>
		private string missingType="";
		/// <summary>
		/// Has only MessageThread as handler, added in the constructor, and is passed to
		/// Control.Invoke instead of being raised directly.
		/// </summary>
		private event myDelegate OnDelegateShowMessageBox;
		/// <summary>
		/// Takes no arguments and returns nothing, so the warning's details travel through the
		/// missing* fields instead.
		/// </summary>
		private delegate void myDelegate();
	}
}
