/*
 * Models one device from a reference image: its class, friendly name, identifiers, driver metadata
 * and flags, plus optional lists of compatible hardware ids, extensions and solutions. It is
 * serializable to JSON and to XML under a Device root. CompareTo builds a total order through a
 * long field-by-field chain that starts at the device id string. Equals matches a smaller set of
 * scalar fields. GetHashCode uses only DeviceId. The Extensions and Solutions lists are written
 * only when they have items.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IXVEVO.Manageability.Data.ComplexDataClasses;
using Newtonsoft.Json;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    [Serializable]
    [XmlRoot(ElementName = "Device")]
    [global::System.Diagnostics.DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class Device : IEquatable<Device>, IComparable<Device>
    {
        [JsonProperty("classGuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("classGuid")]
        [XmlElement(ElementName="ClassGuid")]
        public string? ClassGuid {get;set;}
        
        [JsonProperty("className")]
        [global::System.Text.Json.Serialization.JsonPropertyName("className")]
        [XmlElement(ElementName="ClassName")]
        public string? ClassName { get; set; }
        
        [JsonProperty("classDesc")]
        [global::System.Text.Json.Serialization.JsonPropertyName("classDesc")]
        [XmlElement(ElementName="ClassDesc")] 
        public string? ClassDesc { get; set; }
        
        [JsonProperty("friendlyName")]
        [global::System.Text.Json.Serialization.JsonPropertyName("friendlyName")]
        [XmlElement(ElementName="FriendlyName")]
        public string? FriendlyName { get; set; }
        
        [JsonProperty("deviceId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("deviceId")]
        [XmlElement(ElementName="DeviceId")]
        public DeviceIdentifier? DeviceId { get; set; }
        
        [JsonProperty("hardwareId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("hardwareId")]
        [XmlElement(ElementName="HardwareId")] 
        public DeviceIdentifier? HardwareId { get; set; }
        
        [JsonProperty("compHardwareId")]
        [global::System.Text.Json.Serialization.JsonPropertyName("compHardwareId")]
        [XmlElement(ElementName="CompHardwareId")]
        public List<DeviceIdentifier>? CompHardwareId {get;set;}
        
        [JsonProperty("offline")]
        [global::System.Text.Json.Serialization.JsonPropertyName("offline")]
        [XmlElement(ElementName="Offline")] 
        public string? Offline { get; set; }
        
        [JsonProperty("manufacturer")]
        [global::System.Text.Json.Serialization.JsonPropertyName("manufacturer")]
        [XmlElement(ElementName="Manufacturer")]
        public string? Manufacturer { get; set; }
        
        [JsonProperty("driverProvider")]
        [global::System.Text.Json.Serialization.JsonPropertyName("driverProvider")]
        [XmlElement(ElementName="DriverProvider")] 
        public string? DriverProvider { get; set; }
        
        [JsonProperty("driverDate")]
        [global::System.Text.Json.Serialization.JsonPropertyName("driverDate")]
        [XmlElement(ElementName="DriverDate")]
        public string? DriverDate {get;set;}
        
        [JsonProperty("driverVersion")]
        [global::System.Text.Json.Serialization.JsonPropertyName("driverVersion")]
        [XmlElement(ElementName="DriverVersion")]
        public SerializableVersion? DriverVersion {get;set;}
        
        [JsonProperty("flags")]
        [global::System.Text.Json.Serialization.JsonPropertyName("flags")]
        [XmlElement(ElementName="Flags")]
        public string? Flags {get;set;}
        
        [JsonProperty("signedFor")]
        [global::System.Text.Json.Serialization.JsonPropertyName("signedFor")]
        [XmlElement(ElementName="SignedFor")]
        public string? SignedFor {get;set;}
        
        [JsonProperty("ifExistDeviceIds")]
        [global::System.Text.Json.Serialization.JsonPropertyName("ifExistDeviceIds")]
        [XmlElement(ElementName="IfExistDeviceIds")]
        public string? IfExistDeviceIds {get;set;}
        
        /// <summary>
        /// XmlArray wraps the list in one Extensions element, with each item written as an
        /// Extension child; Solutions below does the same with UpdateInfo children.
        /// </summary>
        [JsonProperty("Extensions")]
        [global::System.Text.Json.Serialization.JsonPropertyName("Extensions")]
        [XmlArray("Extensions")]
        [XmlArrayItem("Extension")]
        public List<DeviceExtension>? Extensions{get;set;}

        [JsonProperty("solutions")]
        [global::System.Text.Json.Serialization.JsonPropertyName("solutions")]
        [XmlArray(ElementName = "Solutions")]
        [XmlArrayItem(ElementName = "UpdateInfo")]
        public List<ReferenceUpdateInfo>? Solutions { get; set; }

        protected string DebuggerDisplay => $"Device - {this}";

        /// <summary>
        /// When other is null the result is -1, so here this instance sorts before null.
        /// </summary>
        public int CompareTo(Device? other)
        {
            if(other.IsNull())
            {
                return -1;
            }
            // The chain orders by device id string, then driver version, date, hardware id, the
            // class and name fields, manufacturer, provider, Offline, Flags, SignedFor and finally
            // IfExistDeviceIds; the first nonzero step decides. Both sides must carry a DeviceId
            // with a non-null string, plus DriverVersion.Version and HardwareId objects; otherwise
            // these dereferences throw NullReferenceException.
            var result = DeviceId!.DeviceId!.CompareTo(other!.DeviceId!.DeviceId);
            if (result != 0)
            {
                return result;
            }
            // The driver version is compared through its Version value with the CompareOrdinal
            // extension, before the date, so version outranks date in the order.
            result = DriverVersion!.Version!.CompareOrdinal(other.DriverVersion!.Version!);
            if (result != 0)
            {
                return result;
            }
            result = DriverDate.CompareOrdinal(other.DriverDate); 
            if (result != 0)
            {
                return result;
            }
            result = HardwareId!.DeviceId.CompareOrdinal(other.HardwareId!.DeviceId);
            if (result != 0)
            {
                return result;
            }
            result = ClassGuid.CompareOrdinal(other.ClassGuid); 
            if (result != 0)
            {
                return result;
            }
            result = ClassName.CompareOrdinal(other.ClassName); 
            if (result != 0)
            {
                return result;
            }
            result = ClassDesc.CompareOrdinal(other.ClassDesc);
            if (result != 0)
            {
                return result;
            }
            result = FriendlyName.CompareOrdinal(other.FriendlyName);
            if (result != 0)
            {
                return result;
            }
            result = Manufacturer.CompareOrdinal(other.Manufacturer);
            if (result != 0)
            {
                return result;
            }
            result = DriverProvider.CompareOrdinal(other.DriverProvider); 
            if (result != 0)
            {
                return result;
            }
            result = Offline.CompareOrdinal(other.Offline);
            if (result != 0)
            {
                return result;
            }
            result = Flags.CompareOrdinal(other.Flags);
            if (result != 0)
            {
                return result;
            }
            result = SignedFor.CompareOrdinal(other.SignedFor);
            if (result != 0)
            {
                return result;
            }
            return IfExistDeviceIds.CompareOrdinal(other.IfExistDeviceIds);
        }

        public bool Equals(Device? other)
        {
            // All string fields compare case-sensitively with ==. DeviceId and HardwareId are
            // matched by their inner strings, and DriverVersion by its own Equals. CompHardwareId,
            // IfExistDeviceIds, Extensions and Solutions take no part, so two devices differing
            // only in those are equal, although CompareTo can still order them by
            // IfExistDeviceIds.
            return other.IsNotNull() && 
                ClassGuid == other!.ClassGuid && 
                ClassName == other.ClassName && 
                ClassDesc == other.ClassDesc && 
                FriendlyName == other.FriendlyName && 
                string.Equals(DeviceId?.DeviceId, other.DeviceId?.DeviceId) && 
                string.Equals(HardwareId?.DeviceId, other.HardwareId?.DeviceId) && 
                Offline == other.Offline && 
                Manufacturer == other.Manufacturer && 
                DriverProvider == other.DriverProvider && 
                DriverDate == other.DriverDate && 
                Equals(DriverVersion, other.DriverVersion) && 
                Flags == other.Flags && 
                SignedFor == other.SignedFor;
        }

        public override bool Equals(object? obj)
        {
            // The is pattern accepts derived types, unlike the exact-type check used by the other
            // models in this namespace.
            return obj is Device device && Equals(device);
        }
        
		public override int GetHashCode()
		{
			// Hashes only the DeviceId object, through DeviceIdentifier's own GetHashCode. A
			// device without a DeviceId hashes to 0.
			if(!DeviceId.IsNotNull())
			{
				return 0;
			}
			return DeviceId!.GetHashCode();
		}

        public static bool operator ==(Device? left, Device? right)
        {
            // Yields true when both sides are null, and false when only one side is null.
            return (left is null && right is null) ||
                (left.IsNotNull<Device>() && right.IsNotNull<Device>() && left!.Equals(right));
        }

        /// <summary>
        /// Defined as the negation of ==, so the two operators can never disagree.
        /// </summary>
        public static bool operator !=(Device? left, Device? right)
        {
            return !(left == right);
        }
        
        /// <summary>
        /// Solutions and Extensions are omitted from XML and Newtonsoft JSON output when they are
        /// null or empty, through the ShouldSerialize naming convention.
        /// </summary>
        public bool ShouldSerializeSolutions() => Solutions.IsNotNullOrEmpty();
        
        public bool ShouldSerializeExtensions() => this.Extensions.IsNotNullOrEmpty();
        
        public override string ToString()
        {
            // DeviceId and HardwareId are rendered by DeviceIdentifier's own ToString; a null one
            // prints as empty text.
            return $"DeviceId: {DeviceId}, ClassName: {ClassName}, FriendlyName: {FriendlyName}, HardwareId: {HardwareId}";
        }
    }
}
