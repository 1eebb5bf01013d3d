/*
 * Holds one service entry from a reference image as fourteen strings, each mapped to an XML
 * element and a JSON property. Instances sort by display name and then by name, while equality and
 * hashing compare every field ignoring case, so two services can sort as tied yet still be
 * unequal. The operators, the object overload of Equals and the hash code all go through the same
 * field-by-field comparison.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// Represents running service
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Service")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Service : IEquatable<Service>, IComparable<Service>, IComparable
    {
        /// <summary>
        /// Name 
        /// </summary>
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// Display Name
        /// </summary>
        [XmlElement(ElementName = "DisplayName")]
        [JsonProperty("displayName")]
        [JsonPropertyName("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        [XmlElement(ElementName = "Description")]
        [JsonProperty("description")]
        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// Binary Path
        /// </summary>
        [XmlElement(ElementName = "BinaryPath")]
        [JsonProperty("binaryPath")]
        [JsonPropertyName("binaryPath")]
        public string BinaryPath { get; set; }

        /// <summary>
        /// Account
        /// </summary>
        [XmlElement(ElementName = "Account")]
        [JsonProperty("account")]
        [JsonPropertyName("account")]
        public string Account { get; set; }

        /// <summary>
        /// Load Order Group
        /// </summary>
        [XmlElement(ElementName = "LoadOrderGroup")]
        [JsonProperty("loadOrderGroup")]
        [JsonPropertyName("loadOrderGroup")]
        public string LoadOrderGroup { get; set; }

        /// <summary>
        /// Dependencies
        /// </summary>
        [XmlElement(ElementName = "Dependencies")]
        [JsonProperty("dependencies")]
        [JsonPropertyName("dependencies")]
        public string Dependencies { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        [XmlElement(ElementName = "Type")]
        [JsonProperty("type")]
        [JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// Start Type
        /// </summary>
        [XmlElement(ElementName = "StartType")]
        [JsonProperty("startType")]
        [JsonPropertyName("startType")]
        public string StartType { get; set; }

        /// <summary>
        /// State
        /// </summary>
        [XmlElement(ElementName = "State")]
        [JsonProperty("state")]
        [JsonPropertyName("state")]
        public string State { get; set; }

        /// <summary>
        /// Tag Id
        /// </summary>
        [XmlElement(ElementName = "TagId")]
        [JsonProperty("tagId")]
        [JsonPropertyName("tagId")]
        public string TagId { get; set; }

        /// <summary>
        /// Error Control
        /// </summary>		
        [XmlElement(ElementName = "ErrorControl")]
        [JsonProperty("errorControl")]
        [JsonPropertyName("errorControl")]
        public string ErrorControl { get; set; }

        /// <summary>
        /// Process Id
        /// </summary>
        [XmlElement(ElementName = "ProcessId")]
        [JsonProperty("processId")]
        [JsonPropertyName("processId")]
        public string ProcessId { get; set; }

        /// <summary>
        /// Flags
        /// </summary>        
        [XmlElement(ElementName = "Flags")]
        [JsonProperty("flags")]
        [JsonPropertyName("flags")]
        public string Flags { get; set; }

        /// <summary>
        /// Read through the DebuggerDisplay attribute with nq, so the debugger shows this text
        /// unquoted.
        /// </summary>
        protected string DebuggerDisplay => $"Service - {this}";

        /// <summary>
        /// Shows only DisplayName, Account and Type, which is also what the debugger display
        /// prints, so services that differ in other fields look the same here.
        /// </summary>
        public override string ToString()
        {
            return $"DisplayName: {DisplayName}, Account: {Account}, Type: {Type}";
        }

        /// <summary>
        /// Non-generic entry used by untyped sorting: any object sorts after null (returns 1), the
        /// same reference compares 0, and anything that is not a Service throws ArgumentException
        /// instead of comparing.
        /// </summary>
        public int CompareTo(object obj) {
            if (obj is null) return 1;
            if (ReferenceEquals(this, obj)) return 0;
            if (!(obj is Service other)) throw new ArgumentException("Object must be of type Service");
            return CompareTo(other);
        }

        /// <summary>
        /// Orders by DisplayName, then by Name, both ordinal and ignoring case; a null field sorts
        /// before any string. Example: "alpha" against "Beta" gives a negative result on display
        /// name, and with equal display names the names "Spooler" and "spooler" compare 0.
        /// </summary>
        public int CompareTo(Service other) {
            if (ReferenceEquals(this, other)) return 0;
            // Any service sorts after null, matching the object overload.
            if (other is null) return 1;
            var comparison = string.Compare(DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase);
            return comparison != 0 ? comparison : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Requires all fourteen fields to match ignoring case, and a null field matches only a
        /// null one, not an empty string. Because CompareTo looks at just two fields, a result of 0
        /// there does not mean Equals is true, for example when only State differs.
        /// </summary>
        public bool Equals(Service other) {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return  string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) 
                    && string.Equals(DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Description, other.Description, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(BinaryPath, other.BinaryPath, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Account, other.Account, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(LoadOrderGroup, other.LoadOrderGroup, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Dependencies, other.Dependencies, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Type, other.Type, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(StartType, other.StartType, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(State, other.State, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(TagId, other.TagId, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(ErrorControl, other.ErrorControl, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(ProcessId, other.ProcessId, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Flags, other.Flags, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) {
            if (obj is null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            // The exact-type check keeps an instance of a derived class from ever equaling a plain
            // Service, even when every field is the same.
            return obj.GetType() == GetType() && Equals((Service) obj);
        }

        /// <summary>
        /// Feeds the same fourteen fields through the same case-insensitive comparer that Equals
        /// uses, so services that Equals treats as equal, such as ones whose Account differs only
        /// in case, get the same hash and act as one key in sets and dictionaries.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = default(HashCode);
            hashCode.Add(Name, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DisplayName, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Description, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(BinaryPath, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Account, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(LoadOrderGroup, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Dependencies, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Type, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(StartType, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(State, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(TagId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ErrorControl, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ProcessId, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Flags, StringComparer.OrdinalIgnoreCase);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Calls the static object.Equals, which returns true for two nulls and false when only one
        /// side is null before reaching the override, so neither operand needs its own null check.
        /// </summary>
        public static bool operator ==(Service left, Service right) => Equals(left, right);

        public static bool operator !=(Service left, Service right) => !Equals(left, right);
    }
}
