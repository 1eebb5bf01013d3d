/*
 * Top-level document whose root element is ImagePal, holding Softpaq elements as repeated direct
 * children. ToString reports only their count, which is empty when the list is null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.SpInfoModels
{
    [XmlRoot("ImagePal")]
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class SoftpaqInfoRoot
    {
        [XmlElement("Softpaq")]
        [JsonProperty("softpaq")]
        public List<SoftpaqInfo> Softpaqs { get; set; }

        private string DebuggerDisplay
        {
            get
            {
                return $"{nameof(SoftpaqInfoRoot)} - {ToString()}";
            }
        }

        public override string ToString()
        {
            return $"{nameof(Softpaqs)}: {Softpaqs?.Count}";
        }
    }
}
