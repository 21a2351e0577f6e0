namespace eAttendance.Core
{
    /// <summary>
    /// The values that DataImportSetup.xml holds.
    /// </summary>
    public class DbConnector
    {
        public string IsCodeVerified { get; set; }
        public string CompanyName { get; set; }
    }
}
