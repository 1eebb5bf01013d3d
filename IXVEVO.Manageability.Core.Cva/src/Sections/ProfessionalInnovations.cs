/*
 * Reads the HPPI flag and LearnMore text from its section's key/value pairs.
 */
using System.Collections.Generic;

namespace IXVEVO.Manageability.Core.Cva.Sections;

public class ProfessionalInnovations
{
    private const string Hppi_key = "HPPI";
    private const string LearnMore_key = "LearnMore";

    public bool Hppi { get; set; }
    public string LearnMore { get; set; }

    public void Parse(IEnumerable<(string Key, string Value)> keyValues)
    {
        foreach (var kv in keyValues)
        {
            // Keys must match exactly, case included, and others are ignored. HPPI is true for 1
            // or, ignoring case, yes, y or true. A repeated key overwrites the earlier value.
            switch (kv.Key)
            {
                case Hppi_key:
                    Hppi = kv.Value == "1" || kv.Value.EqualsIgnoreCase("yes") || kv.Value.EqualsIgnoreCase("y") || kv.Value.EqualsIgnoreCase("true");
                    break;

                case LearnMore_key:
                    LearnMore = kv.Value;
                    break;
            }
        }
    }
}
