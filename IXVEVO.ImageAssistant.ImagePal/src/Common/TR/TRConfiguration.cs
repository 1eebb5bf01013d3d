using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// Where a target or reference configuration comes from.
    /// </summary>
    public class TRConfiguration
    {
        public enum Source
        {
            /// <summary>A configuration file chosen or given by its path.</summary>
            FilePath,
            /// <summary>The browse entry, which asks for a configuration file.</summary>
            Folder,
            /// <summary>The configuration captured from this computer.</summary>
            ThisComputer,
            /// <summary>The vendor's reference configuration of the platform.</summary>
            HPDotCom
        }

        public class Info
        {
            public Info(Source id, string name)
            {
                Id = id;
                Name = name;
            }

            public Source Id { get; private set; }

            /// <summary>
            /// The text shown for the source, or the path of a file source.
            /// </summary>
            public string Name { get; private set; }
        }

        /// <summary>
        /// The sources offered for a target or reference, in the order the view models rely on:
        /// browse first, This Computer second (the default target), the vendor last (the default
        /// reference, and the entry removed when it may not be a target).
        /// </summary>
        public static IList<Info> Sources { get; } = new ReadOnlyCollection<Info>(new List<Info>
        {
            new Info(Source.Folder, Strings.BROWSE_ELLIPSIS),
            new Info(Source.ThisComputer, Strings.CONFIGURATION_SOURCE_THIS_COMPUTER),
            new Info(Source.HPDotCom, Strings.CONFIGURATION_SOURCE_FROM_HP)
        });
    }
}
