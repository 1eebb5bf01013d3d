/*
 * Typed access to a defaults INI file, built on the inherited IniFile read, write and
 * section-clear calls. Each scalar setting lives as a key in the "Setup" section, and its getter
 * reads it only when a Filename is set, otherwise returning an empty string. The Extensions
 * property maps a string array onto the "Extensions" section, using sequential numeric keys on
 * write and collecting entry values on read. Setters write through without checking Filename.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Common.Utilities;

namespace DriverPackBuilder
{
    public class DefaultsFile : IniFile
    {
        //*************************** 
        // Section consts            
        //***************************
        private const string constSection_Setup       = "Setup";
        private const string constSection_Extensions  = "Extensions";
        
        //*************************** 
        // Setup Key consts          
        //***************************
        private const string constKey_Name            = "Name";
        private const string constKey_Author          = "Author";
        private const string constKey_OsBitness       = "OsBitness";
        private const string constKey_InputDirectory  = "InputDirectory";
        private const string constKey_BaseBuildDirectory  = "BaseBuildDirectory";
        private const string constKey_OutputDirectory = "OutputDirectory";

        /// <summary>
        /// String constants that can be stored as the OsBitness value; the OsBitness property
        /// itself accepts and returns any string without comparing it to these.
        /// </summary>
        public class OsBitnessValue
        {
            public const string w732       = "w732";   
            public const string w764       = "w764";   
            public const string w832       = "w832";   
            public const string w864       = "w864";   
            public const string w8132      = "w8132";  
            public const string w8164      = "w8164";  
            public const string wt32       = "wt32";   
            public const string wt64       = "wt64";   
            public const string wt32_1507  = "wt32_1507"; 
            public const string wt64_1507  = "wt64_1507";
            public const string wt32_1511  = "wt32_1511";   
            public const string wt64_1511  = "wt64_1511";
            public const string wt32_1607  = "wt32_1607";
            public const string wt64_1607  = "wt64_1607";
            public const string wt32_1703  = "wt32_1703";
            public const string wt64_1703  = "wt64_1703";
            public const string wt64_1709  = "wt64_1709";
            public const string wt64_1803  = "wt64_1803";
            public const string wt64_1809  = "wt64_1809";
            public const string wt64_1903  = "wt64_1903";
            public const string wt64_1909  = "wt64_1909";
            public const string wt64_2004  = "wt64_2004";
            public const string wtiot32    = "wtiot32"; 
            public const string wtiot64    = "wtiot64"; 
            public const string wtiot64_1507   = "wtiot64_1507";
            public const string wtiot64_1607   = "wtiot64_1607";
            public const string wtiot64_1809   = "wtiot64_1809";

        }
        
        public string Name
        {
            get
            {
                string strValue = "";
                // Guard repeated in each Setup getter: with no Filename the INI is not read at all
                // and the empty string set above is returned.
                if( false == string.IsNullOrEmpty ( Filename ) )
                {
                    strValue = IniReadValue( constSection_Setup, constKey_Name );
                }
                return strValue;
            }
            set
            {
                IniWriteValue( constSection_Setup, constKey_Name, value );
            }
        }

        public string Author
        {
            get
            {
                string strValue = "";
                if( false == string.IsNullOrEmpty ( Filename ) )
                {
                    strValue = IniReadValue( constSection_Setup, constKey_Author );
                }
                return strValue;
            }
            set
            {
                IniWriteValue( constSection_Setup, constKey_Author, value );
            }
        }

        public string OsBitness
        {
            get
            {
                string strValue = "";
                if( false == string.IsNullOrEmpty ( Filename ) )
                {
                    strValue = IniReadValue( constSection_Setup, constKey_OsBitness );
                }
                return strValue;
            }
            set
            {
                IniWriteValue( constSection_Setup, constKey_OsBitness, value );
            }
        }

        public string InputDirectory
        {
            get
            {
                string strValue = "";
                if( false == string.IsNullOrEmpty ( Filename ) )
                {
                    strValue = IniReadValue( constSection_Setup, constKey_InputDirectory );
                }
                return strValue;
            }
            set
            {
                IniWriteValue( constSection_Setup, constKey_InputDirectory, value );
            }
        }

        public string BaseBuildDirectory
        {
            get
            {
                string strValue = "";
                if( false == string.IsNullOrEmpty ( Filename ) )
                {
                    strValue = IniReadValue( constSection_Setup, constKey_BaseBuildDirectory );
                }
                return strValue;
            }
            set
            {
                IniWriteValue( constSection_Setup, constKey_BaseBuildDirectory, value );
            }
        }

        /// <summary>
        /// Unlike the other Setup getters, this one substitutes a folder when the key is blank, so
        /// callers receive a usable path once a Filename is set.
        /// </summary>
        public string OutputDirectory
        {
            get
            {
                string strValue = "";
                if( false == string.IsNullOrEmpty ( Filename ) )
                {
                    strValue = IniReadValue( constSection_Setup, constKey_OutputDirectory );

                    // A stored value that is empty falls back to
                    // Environment.SpecialFolder.Personal, the user's documents folder; with no
                    // Filename the getter still returns an empty string.
                    if( true == string.IsNullOrEmpty(strValue) )
                    {
                        strValue = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
                    }
                }
                return strValue;
            }
            set
            {
                IniWriteValue( constSection_Setup, constKey_OutputDirectory, value );
            }
        }

        public string[] Extensions
        {
            // Returns null, never an empty array, both when the section read yields null and when
            // no entry produced a value, so callers must check for null.
            get
            {
                List<string> values = new List<string>();
                string[] strValues = IniReadSection( constSection_Extensions );
                if( strValues == null )
                {
                    return null;
                }
                else
                {
                    foreach( string strKeyValuePair in strValues )
                    {
                        // Each entry is treated as "key=value" text; only entries that split into
                        // exactly two parts are kept, e.g. "0= .inf " gives ".inf", while "a=b=c"
                        // yields three parts and is skipped.
                        string[] strKeyValue = strKeyValuePair.Split('=');
                        if( strKeyValue.Length == 2 )
                        {
                            values.Add( strKeyValue[1].Trim() );
                        }
                    }
                    if( values.Count > 0 )
                    {
                        return values.ToArray();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            set
            {
                // The section is wiped first so entries from an earlier, longer list cannot
                // survive alongside the new keys; assigning null therefore just empties the
                // section.
                ClearSection( constSection_Extensions );
                if( value != null )
                {
                    int iValue = 0;
                    foreach( string strValue in value )
                    {
                        // Blank or whitespace-only items are dropped and kept items are stored
                        // trimmed.
                        if( false == string.IsNullOrEmpty( strValue.Trim() ) )
                        {
                            // The counter advances only for written items, so keys stay contiguous
                            // from "0": {" .inf", "", ".sys"} is stored as 0=.inf and 1=.sys.
                            string strKey = String.Format( "{0:d}", iValue++ );
                            IniWriteValue( constSection_Extensions, strKey, strValue.Trim() );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both constructors only pass through to IniFile; the string overload supplies the file
        /// name that the getters check before reading.
        /// </summary>
        public DefaultsFile() : base() { }
        public DefaultsFile( string strFilename ) : base( strFilename ) { }

        /// <summary>
        /// Same effect as assigning null to Extensions, without building an array.
        /// </summary>
        public void ClearExtensions()
        {
            ClearSection( constSection_Extensions );
        }
    }
}
