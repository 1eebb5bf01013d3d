/*
 * Groups two optional lists, file details and BIOS details, into one serializable record for JSON
 * and XML. Each list is written as repeated elements without a wrapper. Equality is by list
 * contents in order, and the hash combines per-list item hashes so equal contents hash alike.
 * ToString gives a short count summary that prefers file details over BIOS details.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using IXVEVO.Manageability.Data.Extensions;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot("DetailFileInformation")]
    [global::System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class DetailFileInformation : IEquatable<DetailFileInformation>
    {
        [JsonProperty("fileDetail")]
        [global::System.Text.Json.Serialization.JsonPropertyName("fileDetail")]
        [XmlElement("FileDetail")] 
        // ReSharper disable once CollectionNeverUpdated.Global
        public List<FileDetail>? FileDetails {get;set;}

        [JsonProperty("biosDetail")]
        [global::System.Text.Json.Serialization.JsonPropertyName("biosDetail")]
        [XmlElement("BiosDetail")] 
        // ReSharper disable once CollectionNeverUpdated.Global
        public List<BiosDetail>? BiosDetails {get;set;}
        
        public bool ShouldSerializeDriverDetails() => FileDetails.IsNotNullOrEmpty();
        
        /// <summary>
        /// XmlSerializer and Newtonsoft.Json call a ShouldSerialize method named after a property
        /// to decide whether to write it. Here BiosDetails is left out when it is null or empty;
        /// System.Text.Json ignores this convention.
        /// </summary>
        public bool ShouldSerializeBiosDetails() => BiosDetails.IsNotNullOrEmpty(); 
        
        public bool Equals(DetailFileInformation? other)
        {
            if (other is null)
            {
                return false;
            }
        
            if (ReferenceEquals(this, other))
            {
                 return true;
            }
            
            // Each list matches if both references are the same, which includes both null, or if
            // both are non-null with equal items in the same order. A null list never equals an
            // empty one, and item equality is whatever FileDetail and BiosDetail define.
            return (FileDetails == other.FileDetails || (FileDetails != null && other.FileDetails != null && FileDetails.SequenceEqual(other.FileDetails)))
                   && (BiosDetails == other.BiosDetails || (BiosDetails != null && other.BiosDetails != null && BiosDetails.SequenceEqual(other.BiosDetails))); 
        }
        
        /// <summary>
        /// Equals override
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is null)
            {
                return false;
            }
        
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
        
            // An exact runtime type match is required before the typed comparison runs.
            return obj.GetType() == GetType() && Equals((DetailFileInformation) obj);
        }
        
        /// <summary>
        /// Combines the element hashes of both lists, so lists with equal contents hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(FileDetails.ItemsHash(), BiosDetails.ItemsHash());
        
        private string DebuggerDisplay => $"DetailFileInformation - {this}";
        
        public override string ToString() 
        { 
            // Whenever file details are present, only their count is shown, even if BIOS details
            // also exist. For example, 3 files and 2 BIOS entries give "Drivers: 3".
            if(FileDetails.IsNotNullOrEmpty())
            {
              return $"Drivers: {FileDetails?.Count}";    
            }
            // With both lists null or empty, the summary is an empty string rather than a zero
            // count.
            if(!BiosDetails.IsNotNullOrEmpty())
            {
                return string.Empty;
            }
            return $"Bios: {BiosDetails?.Count}";    
        } 

        public static bool operator ==(DetailFileInformation? left, DetailFileInformation? right) => Equals(left, right);
        
        public static bool operator !=(DetailFileInformation? left, DetailFileInformation? right) => !Equals(left, right);
    }
}
