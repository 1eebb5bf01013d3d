using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Reports the status of a step of the run for management (WmiProviderHelper). A workflow or
    /// a single SoftPaq may come with it; their recommendations are then reported too.
    /// </summary>
    public class OperationStatusMessage
    {
        public SubOperationType Operation { get; }
        public LastOperationStatusType OperationStatus { get; }
        public string OperationStatusDescription { get; }
        public IWorkflowCtrl Workflow { get; }
        public SolutionSoftpaq SolutionSoftpaq { get; }

        public OperationStatusMessage(SubOperationType operation, LastOperationStatusType status, string description,
            IWorkflowCtrl workflow = null, SolutionSoftpaq solutionSoftpaq = null)
        {
            Operation = operation;
            OperationStatus = status;
            OperationStatusDescription = description;
            Workflow = workflow;
            SolutionSoftpaq = solutionSoftpaq;
        }

        public static void Send(SubOperationType operation, LastOperationStatusType status, string description,
            IWorkflowCtrl workflow = null, SolutionSoftpaq solutionSoftpaq = null)
        {
            WeakReferenceMessenger.Default.Send(new OperationStatusMessage(operation, status, description, workflow, solutionSoftpaq));
        }

        /// <summary>
        /// Sends on the UI thread, where the recipients were registered, and waits until it was
        /// handled. Without an application the message is sent on the calling thread.
        /// </summary>
        public static void SendFromNonUiThread(SubOperationType operation, LastOperationStatusType status, string description)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                Send(operation, status, description);
            else
                dispatcher.Invoke(() => Send(operation, status, description));
        }
    }
}
