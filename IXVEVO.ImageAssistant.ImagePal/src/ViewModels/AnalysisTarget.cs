namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The analysed computer as the reports name it.
    /// </summary>
    public class AnalysisTarget
    {
        public AnalysisTarget(string computerName, string productName)
        {
            ComputerName = computerName;
            ProductName = productName;
        }

        public string ComputerName { get; }

        public string ProductName { get; }
    }
}
