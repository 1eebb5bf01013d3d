/*
 * Holds a version of up to six dot-separated integer parts together with its text, so it can be
 * stored as one string yet compared and printed part by part. Text comes in through the string
 * constructor, Parse, the implicit conversion or the Version setter, which reach ParseVersion to
 * fill the numeric fields. The integer constructors instead set the numbers and build the text
 * with ToString. A Major of -1 marks text that was not parsed into numbers, and comparison,
 * hashing and printing then use the raw string. The part setters change numbers only and leave the
 * Version text as it was.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace IXVEVO.Manageability.Data.ComplexDataClasses
{
    //
    // Serializable version value class
    //
    //  +-----+--------------------+------------+------------+-------------+--------------------+
    //  | Idx | Property           | Field type | Field name | Serializable| Default value      |
    //  +-----+--------------------+------------+------------+-------------+--------------------+
    //  | 0   | Major              | Integer    | _major     | false       | 0                  |
    //  | 1   | Minor              | Integer    | _minor     | false       | 0                  |
    //  | 2   | Build              | Integer    | _build     | false       | -1                 |
    //  | 3   | Revision           | Integer    | _revision  | false       | -1                 |
    //  | 4   | SubPart1           | Integer    | _subPart1  | false       | -1                 |
    //  | 5   | SubPart2           | Integer    | _subPart2  | false       | -1                 |
    //  | 6   | Version            | String     | _version   | true        | String.Empty       |
    //  +-----+--------------------+------------+------------+-------------+--------------------+
    //

    [Serializable]
    [System.Text.Json.Serialization.JsonConverter(typeof(SerializableVersionJsonConverter))]
    public sealed class SerializableVersion : ICloneable, IComparable
    {
        /// <summary>
        /// Build, Revision, SubPart1 and SubPart2 use -1 to mean the part is absent; ToString
        /// prints up to the first absent one, and CompareTo ranks an absent part below any present
        /// one.
        /// </summary>
        [NonSerialized]
        private int _build;

        /// <summary>
        /// ParseVersion sets -1 first and keeps it when the text is empty or not every segment is
        /// numeric; in that state comparing, hashing and printing use _version instead of the
        /// parts.
        /// </summary>
        [NonSerialized]
        private int _major;

        [NonSerialized]
        private int _minor;

        [NonSerialized]
        private int _revision;

        [NonSerialized]
        private int _subPart1;

        [NonSerialized]
        private int _subPart2;

        /// <summary>
        /// XML and Newtonsoft JSON read and write this through the Version property, and
        /// System.Text.Json through its converter, so on load the numeric fields are rebuilt by
        /// reparsing the text.
        /// </summary>
        [DataMember(Name = "value")]
        private string _version;

        /// <summary>
        /// Numbers are 0.0 but the text is empty, so Version returns an empty string while ToString
        /// returns "0.0".
        /// </summary>
        public SerializableVersion()
        {
            _major = 0;
            _minor = 0;
            _build = -1;
            _revision = -1;
            _subPart1 = -1;
            _subPart2 = -1;
            _version = string.Empty;
        }

        /// <summary>
        /// Null throws here; any other text, including empty or non-numeric text, goes to
        /// ParseVersion, which throws only for more than six numeric segments or a numeric segment
        /// that is negative or that int.Parse cannot read.
        /// </summary>
        public SerializableVersion(string version)
        {
            if (version == null)
            {
                throw new ArgumentNullException("version", "Cannot be null.");
            }
            ParseVersion(version);
        }

        /// <summary>
        /// Trailing parts are marked absent before the range checks and the text is built last from
        /// ToString, so (1, 2) gives Version "1.2".
        /// </summary>
        public SerializableVersion(int major, int minor)
        {
            _build = -1;
            _revision = -1;
            _subPart1 = -1;
            _subPart2 = -1;
            if (major < 0)
            {
                throw new ArgumentOutOfRangeException("major", string.Format("Argument Out Of Range {0}", major));
            }
            if (minor < 0)
            {
                throw new ArgumentOutOfRangeException("minor", string.Format("Argument Out Of Range {0}", minor));
            }
            _major = major;
            _minor = minor;
            _version = ToString();
        }

        /// <summary>
        /// Same pattern with a build part: (1, 2, 3) gives Version "1.2.3".
        /// </summary>
        public SerializableVersion(int major, int minor, int build)
        {
            _build = -1;
            _revision = -1;
            _subPart1 = -1;
            _subPart2 = -1;
            if (major < 0)
            {
                throw new ArgumentOutOfRangeException("major", string.Format("Argument Out Of Range {0}", major));
            }
            if (minor < 0)
            {
                throw new ArgumentOutOfRangeException("minor", string.Format("Argument Out Of Range {0}", minor));
            }
            if (build < 0)
            {
                throw new ArgumentOutOfRangeException("build", string.Format("Argument Out Of Range {0}", build));
            }
            _major = major;
            _minor = minor;
            _build = build;
            _version = ToString();
        }

        public SerializableVersion(int major, int minor, int build, int revision)
        {
            _build = -1;
            _revision = -1;
            _subPart1 = -1;
            _subPart2 = -1;
            if (major < 0)
            {
                throw new ArgumentOutOfRangeException("major", string.Format("Argument Out Of Range {0}", major));
            }
            if (minor < 0)
            {
                throw new ArgumentOutOfRangeException("minor", string.Format("Argument Out Of Range {0}", minor));
            }
            if (build < 0)
            {
                throw new ArgumentOutOfRangeException("build", string.Format("Argument Out Of Range {0}", build));
            }
            if (revision < 0)
            {
                throw new ArgumentOutOfRangeException("revision", string.Format("Argument Out Of Range {0}", revision));
            }
            _major = major;
            _minor = minor;
            _build = build;
            _revision = revision;
            _version = ToString();
        }

        /// <summary>
        /// The part properties are kept out of XML and both JSON serializers, and their setters
        /// take any value without refreshing Version, so after a change the text and the numbers
        /// can disagree.
        /// </summary>
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public int Major
        {
            get
            {
                return _major;
            }
            set
            {
                _major = value;
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public int Minor
        {
            get
            {
                return _minor;
            }
            set
            {
                _minor = value;
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public int Build
        {
            get
            {
                return _build;
            }
            set
            {
                _build = value;
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public int Revision
        {
            get
            {
                return _revision;
            }
            set
            {
                _revision = value;
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public int SubPart1
        {
            get
            {
                return _subPart1;
            }
            set
            {
                _subPart1 = value;
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public int SubPart2
        {
            get
            {
                return _subPart2;
            }
            set
            {
                _subPart2 = value;
            }
        }

        /// <summary>
        /// XML stores this as the element text and Newtonsoft JSON as the "value" property.
        /// </summary>
        [XmlText]
        [Newtonsoft.Json.JsonProperty("value")]
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                // Only text that passes IsNotNull and differs from the current text is reparsed,
                // so assigning the same string again does not restore numbers changed through the
                // part setters.
                if (value.IsNotNull() && value != _version)
                {
                    ParseVersion(value);
                }
            }
        }

        /// <summary>
        /// Copies every field directly without reparsing, so a clone keeps any mismatch between
        /// text and numbers.
        /// </summary>
        public object Clone()
        {
            return new SerializableVersion()
            {
                _build = _build,
                _major = _major,
                _minor = _minor,
                _revision = _revision,
                _subPart1 = _subPart1,
                _subPart2 = _subPart2,
                _version = _version
            };
        }

        /// <summary>
        /// Null ranks below any instance; an object of another type throws ArgumentException.
        /// </summary>
        public int CompareTo(object version)
        {
            if (version == null)
            {
                return 1;
            }
            if (!(version is SerializableVersion))
            {
                throw new ArgumentException("Must be SerializableVersion");
            }
            SerializableVersion serializableVersion = (SerializableVersion)version;
            // When this instance holds unparsed text, the two Version strings are compared with
            // string.CompareTo, which is culture-sensitive. When only the argument is unparsed,
            // its Major of -1 makes a version with a non-negative Major compare greater.
            if (_major == -1)
            {
                return Version.CompareTo(serializableVersion.Version);
            }
            // Parts are compared from Major down to SubPart2 and the first difference decides; the
            // Version text plays no part here.
            if (_major != serializableVersion.Major)
            {
                if (_major > serializableVersion.Major)
                {
                    return 1;
                }
                return -1;
            }
            if (_minor != serializableVersion.Minor)
            {
                if (_minor > serializableVersion.Minor)
                {
                    return 1;
                }
                return -1;
            }
            // An absent part is -1, so 1.2 sorts before 1.2.0; 1.2.3 against 1.2.10 returns -1
            // because 3 < 10.
            if (_build != serializableVersion.Build)
            {
                if (_build > serializableVersion.Build)
                {
                    return 1;
                }
                return -1;
            }
            if (_revision != serializableVersion.Revision)
            {
                if (_revision > serializableVersion.Revision)
                {
                    return 1;
                }
                return -1;
            }
            if (_subPart1 != serializableVersion.SubPart1)
            {
                if (_subPart1 > serializableVersion.SubPart1)
                {
                    return 1;
                }
                return -1;
            }
            if (_subPart2 != serializableVersion.SubPart2)
            {
                if (_subPart2 > serializableVersion.SubPart2)
                {
                    return 1;
                }
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Equality is CompareTo returning 0, so parsed versions are equal when all six parts
        /// match, whatever their text.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SerializableVersion))
            {
                return false;
            }
            SerializableVersion version = (SerializableVersion)obj;
            return CompareTo(version) == 0;
        }

        public override int GetHashCode()
        {
            if (_major == -1)
            {
                return _version.GetHashCode();
            }
            return (_major & 15) << 28 | (_minor & 255) << 20 | (_build & 255) << 12 | _revision & 4095;
        }

        /// <summary>
        /// A null left side gives true only when the right side is also null.
        /// </summary>
        public static bool operator ==(SerializableVersion version1, SerializableVersion version2)
        {
            if ((object)version1 == null)
            {
                return (object)version2 == null;
            }
            // A non-null left side with a null right side gives false, because Equals rejects
            // anything that is not a SerializableVersion.
            return version1.Equals(version2);
        }

        /// <summary>
        /// With a null left side the null-conditional call yields a null int?, and the lifted
        /// comparison is false, so each ordering operator returns false there; a non-null left side
        /// against null compares as greater.
        /// </summary>
        public static bool operator >(SerializableVersion version1, SerializableVersion version2)
        {
            return version1?.CompareTo(version2) > 0;
        }

        public static bool operator >=(SerializableVersion version1, SerializableVersion version2)
        {
            return version1?.CompareTo(version2) >= 0;
        }

        /// <summary>
        /// Lets a string stand where a SerializableVersion is expected; a null string throws
        /// ArgumentNullException from the constructor.
        /// </summary>
        public static implicit operator SerializableVersion(string version)
        {
            return new SerializableVersion(version);
        }

        /// <summary>
        /// A null left side gives true only when the right side is not null.
        /// </summary>
        public static bool operator !=(SerializableVersion version1, SerializableVersion version2)
        {
            if ((object)version1 == null)
            {
                return (object)version2 != null;
            }
            return !version1.Equals(version2);
        }

        public static bool operator <(SerializableVersion version1, SerializableVersion version2)
        {
            return version1?.CompareTo(version2) < 0;
        }

        public static bool operator <=(SerializableVersion version1, SerializableVersion version2)
        {
            return version1?.CompareTo(version2) <= 0;
        }

        /// <summary>
        /// Behaves exactly like the string constructor, including its null check.
        /// </summary>
        public static SerializableVersion Parse(string version)
        {
            return new SerializableVersion(version);
        }

        /// <summary>
        /// Prints up to the first absent part: with Build absent only two parts are printed even if
        /// later parts are set. Unparsed text is returned unchanged through ToString(int).
        /// </summary>
        public override string ToString()
        {
            if (_build == -1)
            {
                return ToString(2);
            }

            if (_revision == -1)
            {
                return ToString(3);
            }

            if (_subPart1 != -1)
            {
                return ToString(_subPart2 == -1 ? 5 : 6);
            }

            return ToString(4);
        }

        /// <summary>
        /// Returns fieldCount parts but never more than are present: for 1.2.3, a count of 4, 5 or
        /// 6 still gives "1.2.3". A count of 0 gives an empty string and 1 gives Major alone.
        /// </summary>
        public string ToString(int fieldCount)
        {
            // Unparsed text is returned whole, whatever fieldCount asks for.
            if (_major == -1)
            {
                return Version;
            }
            switch (fieldCount)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return _major.ToString();
                case 2:
                    return _major.ToString() + "." + _minor.ToString();

                // Each absent-part check comes before the count check for that part, so a count
                // above the parts present, or a negative count, falls back to all present parts.
                default:
                    if (_build == -1)
                    {
                        return _major.ToString() + "." + _minor.ToString();
                    }

                    if (fieldCount == 3)
                    {
                        return _major.ToString() + "." + _minor.ToString() + "." + _build.ToString();
                    }

                    if (_revision == -1)
                    {
                        return _major.ToString() + "." + _minor.ToString() + "." + _build.ToString();
                    }

                    if (fieldCount == 4)
                    {
                        return _major.ToString() + "." + _minor.ToString() + "." + _build.ToString() + "." + _revision.ToString();
                    }

                    if (_subPart1 == -1)
                    {
                        return _major.ToString() + "." + _minor.ToString() + "." + _build.ToString() + "." + _revision.ToString();
                    }

                    if (fieldCount == 5)
                    {
                        return _major.ToString() + "." + _minor.ToString() + "." + _build.ToString() + "." + _revision.ToString() + "." + _subPart1.ToString();
                    }

                    if (_subPart2 == -1)
                    {
                        return _major.ToString() + "." + _minor.ToString() + "." + _build.ToString() + "." + _revision.ToString() + "." + _subPart1.ToString();
                    }

                    if (fieldCount == 6)
                    {
                        return _major.ToString() + "." + _minor.ToString() + "." + _build.ToString() + "." + _revision.ToString() + "." + _subPart1.ToString() + "." + _subPart2.ToString();
                    }

                    // Reached only when all six parts are present and fieldCount is negative or
                    // above 6.
                    throw new ArgumentException("Argument out of range bounds lower 0 upper 6", "fieldCount");
            }
        }

        private void ParseVersion(string version)
        {
            // Minor starts at 0 rather than -1, so the text "7" parses as 7.0 and ToString prints
            // "7.0" while Version stays "7".
            _major = -1;
            _minor = 0;
            _build = -1;
            _revision = -1;
            _subPart1 = -1;
            _subPart2 = -1;
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            // The text is stored before any segment is parsed, so if a later segment throws,
            // Version already holds the new text and the parts read before it keep their new
            // values.
            _version = version;
            var separators = new char[] { '.' };
            string[] segments = version.Split(separators);
            int remaining = segments.Length;
            // Empty text and text with any segment failing IsNumeric skip parsing, leaving Major
            // at -1, so "abc" compares and prints as the string "abc".
            bool allNumeric = segments.All((string q) => q.IsNumeric());
            if (allNumeric && !(string.IsNullOrEmpty(_version)))
            {
                // Split always returns at least one segment, so only counts above six throw here,
                // as for "1.2.3.4.5.6.7".
                if (remaining < 1 || remaining > 6)
                {
                    throw new ArgumentException("Version must be between 2 to 4 segments");
                }
                // int.Parse with the invariant culture throws if it cannot read a segment as an
                // int, and the sign check after each part rejects negative values.
                _major = int.Parse(segments[0], CultureInfo.InvariantCulture);
                if (_major < 0)
                {
                    throw new ArgumentOutOfRangeException("Major", string.Format("Argument Out Of Range {0}", _major));
                }
                // remaining counts the segments still to parse. Each nested level reads the next
                // index only while segments remain.
                remaining--;
                if (remaining > 0)
                {
                    _minor = int.Parse(segments[1], CultureInfo.InvariantCulture);
                    if (_minor < 0)
                    {
                        throw new ArgumentOutOfRangeException("Minor", string.Format("Argument Out Of Range {0}", _minor));
                    }
                    remaining--;
                    if (remaining > 0)
                    {
                        _build = int.Parse(segments[2], CultureInfo.InvariantCulture);
                        if (_build < 0)
                        {
                            throw new ArgumentOutOfRangeException("Build", string.Format("Argument Out Of Range {0}", _build));
                        }
                        remaining--;
                        // For "10.0.19041" the chain stops before this point, leaving Revision,
                        // SubPart1 and SubPart2 at -1.
                        if (remaining > 0)
                        {
                            _revision = int.Parse(segments[3], CultureInfo.InvariantCulture);
                            if (_revision < 0)
                            {
                                throw new ArgumentOutOfRangeException("Revision", string.Format("Argument Out Of Range {0}", _revision));
                            }
                            remaining--;
                            if (remaining > 0)
                            {
                                _subPart1 = int.Parse(segments[4], CultureInfo.InvariantCulture);
                                if (_subPart1 < 0)
                                {
                                    throw new ArgumentOutOfRangeException("SubPart1", string.Format("Argument Out Of Range {0}", _subPart1));
                                }
                                remaining--;
                                if (remaining > 0)
                                {
                                    _subPart2 = int.Parse(segments[5], CultureInfo.InvariantCulture);
                                    if (_subPart2 < 0)
                                    {
                                        throw new ArgumentOutOfRangeException("SubPart2", string.Format("Argument Out Of Range {0}", _subPart2));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
