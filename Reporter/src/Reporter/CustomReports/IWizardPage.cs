/*
 * Every wizard page initializes, validates its input, exposes its control, and saves its settings
 * through WizardData.
 */
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public interface IWizardPage
	{
		int InitializePage();
		ResStrings Strings{set;get;}  
		bool ValidateData();
		Control Page{ get; }
		WizardData Data{get;set;}
        void SaveData( Filter filter, WizardData wizData );
        void SaveScheduleData( WizardData wizData );
	}
}
