/*
 * Drives a progress dialog from broadcast messages. The constructor resets the bar and subscribes
 * to progress messages. Each message updates the title and detail text and either advances the bar
 * by a positive step or, for a zero or negative step, fills it completely.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class NoninteractiveProgressWindowViewModel : ObservableRecipient
    {
        public string MessageTitle { get => _messageTitle; set => SetProperty(ref _messageTitle, value); }
        public string MessageDetail { get => _messageDetail; set => SetProperty(ref _messageDetail, value); }
        public double ProgressBarValue { get => _progressBarValue; set => SetProperty(ref _progressBarValue, value); }

        public const double Maximum = 100;
        /// <summary>
        /// Headroom kept below Maximum, so positive steps alone can never push the bar past 95.
        /// </summary>
        const double RESERVED_GAP = 5;

        public NoninteractiveProgressWindowViewModel()
        {
            ProgressBarValue = 0;
            Messenger.Register<NoninteractiveProgressMessage>(this, HandleProgressMessage);
        }

        /// <summary>
        /// 处理ProgressMessage以刷新对话框的进度
        /// </summary>
        /// <param name="recipient">The recipient receiving the message</param>
        /// <param name="message">The <see cref="NoninteractiveProgressMessage"/> to handle.</param>
        void HandleProgressMessage(object recipient, NoninteractiveProgressMessage message)
        {
            if (!string.IsNullOrEmpty(message.MessageTitle))
            {
                MessageTitle = message.MessageTitle;
            }
            // Detail is always overwritten, so a message without detail clears the previous text.
            MessageDetail = message.MessageDetail;
            if (message.Step > 0)
            {
                // Example: at 90, a step of 4 passes (4 < 5) and gives 94, while a step of 5 is
                // dropped rather than clamped.
                if (message.Step < Maximum - ProgressBarValue - RESERVED_GAP)
                {
                    ProgressBarValue += message.Step;
                }
            }
            else
            {
                // A non-positive step signals completion.
                ProgressBarValue = Maximum;
            }
        }

        string _messageTitle;
        string _messageDetail;
        double _progressBarValue;
    }
}
