using System.Collections.Generic;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Receipt message that user wants to immediately start analysis.
    /// Message contains selected product and request list.
    /// </summary>
    public class GetDriversDoAnalysisMessage
    {
        /// <summary>
        /// Gets or sets the selected product.
        /// </summary>
        /// <value>
        /// The selected product.
        /// </value>
        public ProductInfo SelectedProduct { get; set; }

        /// <summary>
        /// Gets or sets the list of File requests.
        /// </summary>
        /// <value>
        /// The requests.
        /// </value>
        public List<ReferenceFileRequest> Requests { get; set; }
    }
}
