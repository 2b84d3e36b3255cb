using System;
using System.Windows.Forms;
using reporterCRMI;

namespace Reporter.CustomReports
{
    public class AdvancedPage : UserControl, IWizardPage
    {
        private ResStrings _Strings;
        private WizardData _Data;

        public int InitializePage() { throw new NotImplementedException(); }
        public ResStrings Strings { get { return _Strings; } set { _Strings = value; } }
        public bool ValidateData() { throw new NotImplementedException(); }
        public Control Page { get { return this; } }
        public WizardData Data { get { return _Data; } set { _Data = value; } }
        public void SaveData(Filter filter, WizardData wizData) { throw new NotImplementedException(); }
        public void SaveScheduleData(WizardData wizData) { throw new NotImplementedException(); }
    }
}
