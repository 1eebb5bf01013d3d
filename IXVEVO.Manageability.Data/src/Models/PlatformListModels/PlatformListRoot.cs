/*
 * Root of a platform list document: the <ImagePal> element holds a modification date and repeated
 * <Platform> children, and a file name sits beside them without being serialized. No equality is
 * defined, so == compares references.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.PlatformListModels
{
    [Serializable]
    [XmlRoot(ElementName = "ImagePal")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class PlatformListRoot
    {
        #region Data Members

        [XmlElement(ElementName = "DateLastModified")]
        [JsonProperty("dateLastModified")]
        public string DateLastModified { get; set; }

        [XmlElement(ElementName = "Platform")]
        [JsonProperty("platform")]
        public List<Platform> Platforms { get; set; }

        /// <summary>
        /// Excluded from both XML and JSON, so it only holds a value if code assigns one after
        /// loading.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string Filename { get; set; }

        #endregion


        #region Other

        public override string ToString()
        {
            return $"Filename: {Filename}, Platforms: {Platforms?.Count}";
        }

        private string DebuggerDisplay => "PlatformListRoot - " + ToString();

        #endregion
    }
}
