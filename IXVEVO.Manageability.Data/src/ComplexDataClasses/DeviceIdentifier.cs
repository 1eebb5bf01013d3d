/*
 * Parses backslash- and ampersand-delimited device identifier strings into a bus type, a list of
 * comparison sections and a hash, then uses those sections to decide equality and to rank how
 * closely one identifier matches another. Parsing runs once, from the string constructor or from
 * the first assignment to DeviceId. It fills the bus, sections and hash that Equals, GetHashCode
 * and FindMatch depend on. Equals compares sections by bus-specific rules and records a
 * MatchRanking on the receiving instance, where a lower positive rank means a more specific match.
 * FindMatch gathers equal candidates, picks the lowest rank and breaks ties by edit distance,
 * while the JSON converter and implicit conversions let the type travel as a plain string.
 */
using IXVEVO.Manageability.Data.ComplexDataClasses;
using Fastenshtein;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.ComplexDataClasses
{
    /// <summary>
    /// Serves both as a value and as an equality comparer over its own type; the comparer members
    /// delegate to the instance Equals and to the hash computed at parse time.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [JsonConverter(typeof(DeviceIdentifierJsonConverter))]
    public class DeviceIdentifier : IEqualityComparer<DeviceIdentifier>, IEquatable<DeviceIdentifier>
    {
        /// <summary>
        /// Prefixes searched for among the '&amp;'- and '\'-separated parts of an identifier;
        /// SegmentCompare combines them into section templates.
        /// </summary>
        protected const string VEN_PART = "VEN_";
        protected const string DEV_PART = "DEV_";
        protected const string SUBSYS_PART = "SUBSYS_";
        protected const string REV_PART = "REV_";
        protected const string CC_PART = "CC_";
        protected const string DT_PART = "DT_";
        protected const string VID_PART = "VID_";
        protected const string PID_PART = "PID_";
        protected const string MI_PART = "MI_";
        protected const string CLASS_PART = "CLASS_";
        protected const string ROOT_PART = "ROOT_";
        protected const string SUBCLASS_PART = "SUBCLASS_";
        protected const string PROT_PART = "PROT_";
        protected const string COMPOSITE_PART = "COMPOSITE";


        /// <summary>
        /// Each inner array groups enumerator prefixes treated as interchangeable in the fallback
        /// parse: the enumerator is dropped, so HDAUDIO\FUNC_01&amp;VEN_10EC and
        /// INTELAUDIO\FUNC_01&amp;VEN_10EC both yield sections starting with FUNC_01&amp;VEN_10EC.
        /// </summary>
        private readonly string[][] SameBusEnumerators =
        {
            new[]
            {
                "HDAUDIO\\",
                "INTELAUDIO\\",
            }
        };

        /// <summary>
        /// Per bus, an ordered list of prefix combinations. CreateBusTypeSegments builds one
        /// section per combination in this order, and a prefix match at index i ranks as i+1, so
        /// earlier combinations count as more specific. For USB, the whole identifier takes slot 0,
        /// which shifts these by one.
        /// </summary>
        protected readonly Dictionary<DeviceBusType, string[][]> SegmentCompare = new Dictionary<DeviceBusType, string[][]>
        {
            {
                DeviceBusType.BUS_PCI, new[]
                {
                    new[] { VEN_PART, DEV_PART, SUBSYS_PART, REV_PART },
                    new[] { VEN_PART, DEV_PART, SUBSYS_PART },
                    new[] { VEN_PART, DEV_PART, REV_PART },
                    new[] { VEN_PART, DEV_PART },
                    new[] { VEN_PART, DEV_PART, CC_PART }
                }
            },
            {
                DeviceBusType.BUS_USB, new[]
                {
                    new[] { VID_PART, PID_PART, MI_PART },
                    new[] { VID_PART, PID_PART },
                    new[] { ROOT_PART }
                }
            },
            {
                DeviceBusType.BUS_HID, new[]
                {
                    new[] { VID_PART, PID_PART, MI_PART },
                    new[] { VID_PART, PID_PART },
                    new[] { ROOT_PART }
                }
            },
        };

        /// <summary>
        /// Stays null until a non-empty value is parsed, which is what lets the DeviceId setter
        /// take effect.
        /// </summary>
        private string _deviceId;
        private ILogger _logger = NullLogger.Instance;
        /// <summary>
        /// Holds the hash of the last non-empty section, or of the whole uppercased identifier for
        /// '*' identifiers. It is 0 when constructed from null or empty input.
        /// </summary>
        private int _hashCode;
        /// <summary>
        /// Written by CompareSections on the instance whose Equals was called: i+1 for the matching
        /// section index, 0 for the generic bus and -1 when a stage finds nothing. It is left
        /// unchanged when comparison exits early.
        /// </summary>
        [XmlIgnore] [Newtonsoft.Json.JsonIgnore]
        public int MatchRanking;
        /// <summary>
        /// Set only by the prefix loop in CompareSections, as "own section - other section".
        /// </summary>
        [XmlIgnore] [Newtonsoft.Json.JsonIgnore]
        public string MatchValue;
        /// <summary>
        /// Comparison sections built by ParseDeviceId; null for '*' identifiers and unparsed
        /// instances, which makes CompareSections return false straight away.
        /// </summary>
        private string[] _sections;

        public DeviceIdentifier()
        {
        }

        /// <summary>
        /// Null or empty input skips parsing, leaving _deviceId null and the hash 0, so DeviceId
        /// can still be assigned afterwards.
        /// </summary>
        public DeviceIdentifier(string deviceId)
        {
            _hashCode = deviceId.IsNotNullOrEmpty() ? ParseDeviceId(deviceId) : 0;
        }

        [XmlIgnore] [Newtonsoft.Json.JsonIgnore] [System.Text.Json.Serialization.JsonIgnore]
        public DeviceBusType DeviceBus { get;private set; }

        [XmlText]
        [System.Text.Json.Serialization.JsonPropertyName("value")]
        public string DeviceId
        {
            get => _deviceId ?? string.Empty;
            set
            {
                // Only the first assignment to an unparsed instance takes effect; later values are
                // ignored and the getter keeps returning the first one.
                if (_deviceId.IsNull())
                {
                    _hashCode = ParseDeviceId(value);
                }
            }
        }

        private string DebuggerDisplay => $"DeviceId: {DeviceId}, Rank: {MatchRanking}";

        #region IEqualityComparer

        /// <summary>
        /// Returns false when either argument is null, including when both are, unlike operator ==
        /// which treats two nulls as equal.
        /// </summary>
        public bool Equals(DeviceIdentifier x, DeviceIdentifier y)
        {
            if (x.IsNull() || y.IsNull())
            {
                return false;
            }
            return x.Equals(y);
        }

        public int GetHashCode(DeviceIdentifier obj) => obj._hashCode;

        #endregion

        #region IEquatable

        /// <summary>
        /// Identifiers on different buses never match. Because CompareSections writes MatchRanking
        /// and MatchValue on this instance, calling Equals changes the receiver; FindMatch reads
        /// the ranking from each candidate after calling candidate.Equals(searched).
        /// </summary>
        public bool Equals(DeviceIdentifier other)
        {
            if (other.IsNotNull())
            {
                if (DeviceBus == other?.DeviceBus)
                {
                    return CompareSections(other);
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check means an instance of a derived type never equals a base
            // instance through this overload.
            return obj.GetType() == GetType() && Equals((DeviceIdentifier)obj);
        }

        #endregion

        /// <summary>
        /// Returns the item whose identifier matches this one most specifically, or default(T) when
        /// none matches. func maps each item to its identifier, and skipHash turns off the hash
        /// prefilter.
        /// </summary>
        public T FindMatch<T>(IEnumerable<T> list, Func<T, DeviceIdentifier> func, bool skipHash = false)
        {
            var matchList = new Dictionary<T, DeviceIdentifier>();
            foreach (var item in list)
            {
                DeviceIdentifier deviceItem = func(item);
                // Without skipHash, only candidates whose last section hashes the same as this
                // one's are compared, which skips the section work for most items.
                if (skipHash || GetHashCode() == deviceItem.GetHashCode())
                {
                    // The candidate is the receiver, so the rank stored is the candidate's view of
                    // this identifier.
                    if (deviceItem.Equals(this))
                    {
                        // An item that appears more than once keeps its first entry.
                        if (!matchList.ContainsKey(item))
                        {
                            matchList.Add(item, deviceItem);
                        }                     
                    }
                }
            }

            if (matchList.IsEmpty())
            {
                return default;
            }

            // Ranks of equal candidates are 0 or higher, so ascending order puts the most specific
            // group first, and the loop below returns from that first group.
            var rankedList = matchList.GroupBy(result => result.Value.MatchRanking).OrderBy(rankGroup => rankGroup.Key);

            _logger.LogDebug($"Find Match [{DeviceId}]");
            foreach (var rank in rankedList)
            {
                if(rank.Count() == 1)
                {
                    _logger.LogDebug($"\t\t match: [{rank.FirstOrDefault().Value.DeviceId}]");
                    return rank.FirstOrDefault().Key;
                }
                else
                {
                    _logger.LogDebug($"Rank count [{rank.Count()}] -- key [{rank.Key}]");
                    _logger.LogDebug($"Items in rank");
                    foreach(var r in rank)
                    {
                        _logger.LogDebug($"\t\t[{r.Value.DeviceId}]");
                    }

                    // On a tie, the candidate whose string has the smallest Levenshtein distance
                    // to this DeviceId wins; for example, searching ...&REV_02 prefers ...&REV_01
                    // over a longer candidate at the same rank.
                    var lv = new Levenshtein(DeviceId);
                    var orderedRank = rank.OrderBy(i => lv.DistanceFrom(i.Value.ToString()));
                    return orderedRank.FirstOrDefault().Key;
                }
            }

            return default;
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }

        public static bool operator ==(DeviceIdentifier deviceId1, DeviceIdentifier deviceId2)
        {
            // A null left side yields true only when the right side is also null; otherwise Equals
            // runs and updates the left side's MatchRanking.
            return deviceId1?.Equals(deviceId2) ?? ReferenceEquals(deviceId2, null);
        }

        public static implicit operator DeviceIdentifier(string driverId)
        {
            // Runs the full parse, so a string can be passed wherever an identifier is expected.
            return new DeviceIdentifier(driverId);
        }

        public static implicit operator string(DeviceIdentifier device)
        {
            return device.ToString();
        }

        public static bool operator !=(DeviceIdentifier deviceId1, DeviceIdentifier deviceId2)
        {
            return !(deviceId1 == deviceId2);
        }

        public override string ToString()
        {
            return _deviceId ?? string.Empty;
        }

        /// <summary>
        /// Runs up to three stages in order: a same-index prefix test, an exact intersection of
        /// sections, and an intersection of sections with their enumerator removed. Which stages
        /// run depends on the bus, and each later stage runs only if the earlier ones found
        /// nothing.
        /// </summary>
        private bool CompareSections(DeviceIdentifier other)
        {
            if (_sections.IsNullOrEmpty() || other._sections.IsNullOrEmpty())
            {
                return false;
            }
            var compareResult = false;
            var matchSegments = true;
            var intersectSections = true;
            switch (DeviceBus)
            {
                // The generic bus returns directly from the switch, so neither the intersection
                // nor the suffix stage runs for it.
                case DeviceBusType.BUS_GENERIC:
                    _logger.LogDebug($"DeviceBus {DeviceBus} DeviceId {DeviceId} {other.DeviceId}");
                    if (other?.DeviceBus != DeviceBus &&
                        !other.DeviceId.Equals(DeviceId, StringComparison.CurrentCultureIgnoreCase))
                    {
                        MatchRanking = 0;
                        return true;
                    }
                    return false;

                case DeviceBusType.BUS_PCI:
                case DeviceBusType.BUS_UEFI:
                case DeviceBusType.BUS_USB:
                case DeviceBusType.BUS_HID:
                    if (other?.DeviceBus != DeviceBus ||
                        _sections.IsNullOrEmpty() ||
                        other._sections.IsNullOrEmpty())
                    {
                        return false;
                    }

                    // Compares sections at the same index only: the first index where the other
                    // section starts with this one, ignoring case, sets the rank. Candidate
                    // PCI\VEN_8086&DEV_1234&REV_01 against
                    // PCI\VEN_8086&DEV_1234&SUBSYS_00011234&REV_01\3&0 first lines up at index 2,
                    // where both read PCI\VEN_8086&DEV_1234&REV_01, giving rank 3.
                    for (var i = 0; i < _sections.Length; i++)
                    {
                        if (other._sections.Length > i &&
                            !_sections[i].IsNullOrEmpty() &&
                            !other._sections[i].IsNullOrEmpty() &&
                            !_sections[i].IsNullOrEmpty() &&
                            other._sections[i].StartsWith(_sections[i],
                                StringComparison.OrdinalIgnoreCase))
                        {
                            MatchValue = _sections[i] + " - " + other._sections[i];
                            MatchRanking = i + 1;
                            compareResult = true;
                            break;
                        }
                    }

                    // These buses skip the exact intersection and go straight to the suffix stage
                    // when the prefix loop fails.
                    intersectSections = false;
                    break;

                case DeviceBusType.BUS_SWC:
                case DeviceBusType.BUS_SWD:
                case DeviceBusType.BUS_BTH:
                    // These buses rely on the exact intersection alone.
                    matchSegments = false;
                    break;
            }

            if (!compareResult && intersectSections)
            {
                // Takes the first of this instance's sections, in its own order, that also appears
                // in the other's. ACPI\PNP0A08\0 has sections [ACPI\PNP0A08\0, ACPI\PNP0A08], and
                // against ACPI\PNP0A08\1 the first shared entry sits at index 1, giving rank 2.
                var matchEntry = _sections.Intersect(other._sections).FirstOrDefault();
                compareResult = matchEntry.IsNotNullOrEmpty();
                if (compareResult)
                {
                    MatchRanking = _sections.IndexOf(matchEntry) + 1;
                    if (MatchRanking <= 0)
                    {
                        compareResult = false;
                        MatchRanking = -1;
                    }
                }
            }

            if (!compareResult && matchSegments)
            {
                //if nothing matched yet, compare the parts after the bus enumerator
                var sectionsArray = _sections.Where(q => q.IsNotNullOrEmpty()).Select(section => new { section, backslashIndex = section.IndexOf('\\') }).Where(i => i.backslashIndex >= 0).Select(i => i.section.Substring(i.backslashIndex + 1)).ToArray();
                // Only sections containing a backslash take part, so the rank here is a position
                // in the stripped array and can differ from the original section index;
                // PCI\VEN_8086&DEV_1234 becomes VEN_8086&DEV_1234.
                var otherSectionsArray = other._sections.Where(q => q.IsNotNullOrEmpty()).Select(section => new { section, backslashIndex = section.IndexOf('\\') }).Where(i => i.backslashIndex >= 0).Select(i => i.section.Substring(i.backslashIndex + 1)).ToArray();
                var matchEntry = sectionsArray.Intersect(otherSectionsArray).FirstOrDefault();

                compareResult = matchEntry.IsNotNullOrEmpty();
                MatchRanking = sectionsArray.IndexOf(matchEntry) + 1;
                // A rank above zero means a shared suffix was found; anything else is reported as
                // no match with rank -1.
                if (MatchRanking > 0)
                {
                    return compareResult;
                }
                compareResult = false;
                MatchRanking = -1;
            }

            return compareResult;
        }

        /// <summary>
        /// Throws ArgumentException for buses without a SegmentCompare entry and
        /// ArgumentNullException for empty input. It reads _deviceId as well as the parameter, so
        /// ParseDeviceId must have set _deviceId before calling it.
        /// </summary>
        private void CreateBusTypeSegments(DeviceBusType busType, string deviceId)
        {
            if (!SegmentCompare.ContainsKey(busType))
            {
                throw new ArgumentException($"Device Bus Type {busType} is not defined.", nameof(busType));
            }
            if (deviceId.IsNullOrEmpty())
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            // USB reserves slot 0 for the full identifier, so the template sections start at slot
            // 1.
            var startSegments = busType == DeviceBusType.BUS_USB ? 1 : 0;
            _sections = new string[SegmentCompare[busType].Length + startSegments];
            if (busType == DeviceBusType.BUS_USB)
            {
                _sections[0] = deviceId;
                // A root-hub identifier ending in a numeric instance collapses to two sections,
                // e.g. USB\ROOT_HUB30\4&1A2B&0&0 gives [full, USB\ROOT_HUB30]. ROOT\SYSTEM keeps
                // only the full identifier.
                if (deviceId.Contains("root", StringComparison.OrdinalIgnoreCase))
                {
                    var lastNdx = _deviceId.LastIndexOf("\\", StringComparison.Ordinal);
                    if (lastNdx >= 0 && _deviceId.Length > lastNdx + 1 && char.IsDigit(_deviceId[lastNdx + 1]))
                    {
                        var withoutInstance = _deviceId.Substring(0, lastNdx);
                        if (!withoutInstance.Equals(@"ROOT\SYSTEM", StringComparison.OrdinalIgnoreCase))
                        {
                            _sections = new[] { _deviceId, withoutInstance };
                            return;
                        }
                        _sections = new[] { _deviceId };
                        return;
                    }
                }
            }

            // The identifier is split on both '&' and '\', so parts[0] is the bus enumerator.
            // Each part is found by its prefix wherever it occurs.
            var parts = _deviceId.Split('&', '\\');
            // Each combination fills the next slot as enumerator + '\' + parts joined with '&'. If
            // any prefix is missing, the partly built section is replaced by the whole identifier
            // and that combination stops.
            foreach (var parameter in SegmentCompare[busType])
            {
                for (var j = 0; j < parameter.Length; j++)
                {
                    var segmentName = parameter[j];
                    var part = Array.Find(parts, s => s.StartsWith(segmentName, StringComparison.OrdinalIgnoreCase));
                    if (part.IsNullOrEmpty())
                    {
                        _sections[startSegments] = deviceId;
                        break;
                    }
                    if (_sections[startSegments].IsNullOrEmpty())
                    {
                        _sections[startSegments] = parts[0] + @"\";
                        _sections[startSegments] += part;
                        continue;
                    }
                    _sections[startSegments] += "&" + part;
                }
                startSegments++;
            }
            // If no slot was filled, the whole identifier becomes the only section.
            if(_sections.All(q=>q.IsNullOrEmpty()))
            {
                _sections = new[] { _deviceId };
            }
        }

        /// <summary>
        /// Returns the text before the earlier of the first '&amp;' and the second '\', e.g.
        /// PCI\VEN_8086&amp;DEV_1234\3&amp;0 gives PCI\VEN_8086.
        /// </summary>
        private string GetRootDeviceId(string deviceId)
        {
            var secondBackslash = deviceId.IndexOf('\\', deviceId.IndexOf('\\')+1);
            var firstAmpersand = deviceId.IndexOf('&');
            if (secondBackslash < 0)
            {
                return deviceId.Substring(0, firstAmpersand);
            }
            return deviceId.Substring(0, firstAmpersand > secondBackslash ? secondBackslash : firstAmpersand);
        }

        /// <summary>
        /// Sets _deviceId, DeviceBus and _sections and returns the hash. It assigns _hashCode
        /// itself only on the empty and '*' paths; the constructor and setter assign the returned
        /// value.
        /// </summary>
        private int ParseDeviceId(string deviceId)
        {
            if (deviceId.IsNullOrEmpty())
            {
                _deviceId = string.Empty;
                _hashCode = _deviceId.GetHashCode();
                return _hashCode;
            }

            _deviceId = deviceId.ToUpper();

            // A leading '*' marks a generic identifier that is hashed whole and gets no sections.
            if (_deviceId[0] == '*')
            {
                DeviceBus = DeviceBusType.BUS_GENERIC;
                _hashCode = _deviceId.GetHashCode();
                return _hashCode;
            }

            var busEnumerator = _deviceId.ToUpper().Split('\\')[0];

            // The enum name is "BUS_" plus the text before the first backslash. A failed parse
            // leaves the enum default, which is handled like no match, after which a braced GUID
            // enumerator selects BUS_GUID.
            Enum.TryParse("BUS_" + busEnumerator, out DeviceBusType outType);
            if (outType == default(DeviceBusType))
            {

                if (busEnumerator.ReplaceByEmpty(new[] { "{", "}" }).ToGuidOrDefault().IsNotEmpty())
                {
                    DeviceBus = DeviceBusType.BUS_GUID;
                }
                else
                {
                    DeviceBus = DeviceBusType.BUS_UNKNOWN;
                }
            }
            else
            {
                DeviceBus = outType;
            }

            // The separator count sets the size of the section array in the fallback split below.
            var maxSections = _deviceId.Count(q => q == '\\' || q == '&');

            if (maxSections == 0)
            {
                _sections = new[] { _deviceId };
            }
            else
            {
                var sectionsCreated = false;
                switch (DeviceBus)
                {
                    case DeviceBusType.BUS_PCI:
                    case DeviceBusType.BUS_USB:
                        CreateBusTypeSegments(DeviceBus, _deviceId);
                        sectionsCreated = true;
                        break;

                    case DeviceBusType.BUS_SWC:
                    case DeviceBusType.BUS_SWD:
                    case DeviceBusType.BUS_STORAGE:
                    case DeviceBusType.BUS_GENERIC:
                        _sections = new[] { _deviceId };
                        sectionsCreated = true;
                        break;

                    case DeviceBusType.BUS_SCSI:
                    case DeviceBusType.BUS_ACPI:
                    case DeviceBusType.BUS_HID:
                    case DeviceBusType.BUS_BTH:
                    case DeviceBusType.BUS_GUID:
                        {
                            // If the last '\' is followed by a digit, the sections are the full
                            // identifier and the identifier without its instance, except for
                            // ROOT\SYSTEM. A following '{' keeps one section, and anything else
                            // falls through to the fallback split.
                            var lastNdx = _deviceId.LastIndexOf("\\", StringComparison.Ordinal);
                            if (lastNdx >= 0 && _deviceId.Length > lastNdx + 1 && char.IsDigit(_deviceId[lastNdx + 1]))
                            {
                                var withoutInstance = _deviceId.Substring(0, lastNdx);
                                if (!withoutInstance.Equals(@"ROOT\SYSTEM", StringComparison.OrdinalIgnoreCase))
                                {
                                    _sections = new[] { _deviceId, withoutInstance };
                                }
                                else
                                {
                                    _sections = new[] { _deviceId };
                                }
                                sectionsCreated = true;
                            }
                            else if (lastNdx >= 0 && _deviceId.Length > lastNdx + 1 && _deviceId[lastNdx + 1] == '{')
                            {
                                _sections = new[] { _deviceId };
                                sectionsCreated = true;
                            }
                            break;
                        }

                    // These buses, like any bus without a case here, always use the fallback
                    // split.
                    case DeviceBusType.BUS_UEFI:
                    case DeviceBusType.BUS_PNP:
                    case DeviceBusType.BUS_USBSTOR:
                    case DeviceBusType.BUS_USBPRINT:
                    case DeviceBusType.BUS_DISPLAY:
                        break;


                }

                if (sectionsCreated)
                {
                    // The hash is taken from the last non-empty section, so identifiers differing
                    // only in instance share it.
                    return _sections.Last(q => q.IsNotNullOrEmpty()).GetHashCode();
                }

                // Fallback split: starts from the whole identifier, or from the remainder after a
                // SameBusEnumerators prefix, and trims the last '&'- or '\'-delimited piece for
                // each further section. ACPI\VEN_ABC&DEV_1234 gives [ACPI\VEN_ABC&DEV_1234,
                // ACPI\VEN_ABC].
                var mainSection = string.Empty;
                foreach (var same in SameBusEnumerators)
                {
                    if (same.Any(q => _deviceId.StartsWith(q, StringComparison.OrdinalIgnoreCase)))
                    {
                        mainSection = _deviceId.Substring(_deviceId.IndexOf(@"\") + 1);
                        maxSections--;
                    }
                }

                if (mainSection.IsEmpty())
                {
                    mainSection = _deviceId;
                }

                // At least one slot is allocated even when stripping the enumerator brought the
                // count to zero.
                _sections = new string[maxSections == 0 ? 1 : maxSections];
                _sections[0] = mainSection;

                for (var i = 1; i < _sections.Length; i++)
                {
                    var lastBackslash = mainSection.LastIndexOf('\\');
                    var lastAmpersand = mainSection.LastIndexOf('&');
                    // Trimming stops once the remaining text has at most one backslash and no
                    // ampersand; that text is stored as the final entry.
                    if (mainSection.Count(q => q == '\\') <= 1)
                    {
                        if (mainSection.Count(q => q == '&') == 0)
                        {
                            _sections[i] = mainSection;
                            break;
                        }
                    }

                    mainSection = mainSection.Substring(0, lastBackslash > lastAmpersand
                        ? lastBackslash
                        : lastAmpersand);
                    _sections[i] = mainSection;
                }

                // Slots left empty by the early stop are removed, so the last element is always a
                // real section.
                _sections = _sections.Where(q => q.IsNotNullOrEmpty()).ToArray();
            }

            return _sections.Last(q => q.IsNotNullOrEmpty()).GetHashCode();
        }
    }

    /// <summary>
    /// Counts positions where two equal-length strings differ, so "abc" and "abd" give 1; strings
    /// of different lengths throw.
    /// </summary>
    public static class StringDistance
    {
        public static int GetHammingDistance(string s, string t)
        {
            if (s.Length != t.Length)
                throw new Exception("Strings must be equal length");

            return s.ToCharArray()
                .Zip(t.ToCharArray(), (c1, c2) => new { c1, c2 })
                .Count(m => m.c1 != m.c2);
        }
    }

    /// <summary>
    /// Reads a JSON string through the implicit string conversion, so it is fully parsed. It writes
    /// DeviceId, which is an empty string for an unset instance.
    /// </summary>
    public class DeviceIdentifierJsonConverter : JsonConverter<DeviceIdentifier>
    {
        public override DeviceIdentifier Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            return reader.GetString();
        }

        public override void Write(System.Text.Json.Utf8JsonWriter writer, DeviceIdentifier value, System.Text.Json.JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.DeviceId);
        }
    }
}
