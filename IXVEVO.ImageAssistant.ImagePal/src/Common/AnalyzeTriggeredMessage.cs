/*
 * Wraps a WorkFlowType in a CommunityToolkit ValueChangedMessage, which receivers can read through
 * the inherited Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    public class AnalyzeTriggeredMessage : ValueChangedMessage<WorkFlowType>
    {
        /// <summary>
        /// The constructor sets this to the same value as Value, but as a public field it can later
        /// be reassigned separately.
        /// </summary>
        public WorkFlowType WorkFlowToAnalyze;
        public AnalyzeTriggeredMessage(WorkFlowType value) : base(value)
        {
            this.WorkFlowToAnalyze = value;
        }

    }
}
