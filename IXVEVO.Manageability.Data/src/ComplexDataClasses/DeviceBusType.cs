using System.ComponentModel;

namespace IXVEVO.Manageability.Data.ComplexDataClasses
{
    //
    // Enum containing known bus types for MBSA devices.  None of this is documented
    //  |BusTypeName |           Description | Example devices
    //  |BUS_UNKNOWN | Unavailable information   |
    //  |BUS_PCI     | PCI Bus                   | Video boards
    //  |BUS_UEFI    | UEFI BIOS                 | BIOS
    //  |BUS_USB     | USB Bus                   | Input Devices
    //  |BUS_SCSI    | SCSI Bus                  | SCSI drivers, not mass storage
    //  |BUS_1394    | 1394 bus                  | IEEE 1394 tools such as digital camcorders
    //  |BUS_SBP2    | IEEE 1394 Serial Bus Protocol 2 |
    //  |BUS_PCMCIA  | Removable PCMCIA cards    | Not used
    //  |BUS_IDE     | Type of bus for hard drives | IDE  (SATA/IDE Hard drives controllers)
    //  |BUS_ISAPNP  | ISA Plug and Play bus     | Very old, not used
    //  |BUS_SD      | SD Card internal card bus |
    //  |BUS_ACPI    | Advanced Configuration and Power Interface |
    //  |BUS_HID     | USB HID Compliant         | Input devices compliant to Human Interface Device spec.
    //  |BUS_PNP     | Plug and Play.            | Enumerated PnP devices
    //  |BUS_SWC     | Software Composite        |
    //  |BUS_SWD     | Software Device           |
    //  |BUS_USBSTOR | USB mass storage      |
    //  |BUS_USBPRINT| Printer using USB printer device class |
    //  |BUS_STORAGE | Storage class device |
    //  |BUS_DISPLAY | Monitor, HDMI, DisplayPort |
    //  |BUS_BTH     | Bluetooth             |
    //  |BUS_GENERIC | Generic and can appear on multiple buses as indicated by *  |
    //  |BUS_GUID    | GUID based drivers for devices |
    //

    public enum DeviceBusType
    {
        /// <summary>
        /// The Description text is the short display name, and the numeric values are the stored
        /// form, so existing numbers must not be reassigned.
        /// </summary>
        [Description("UNKNOWN")]
        BUS_UNKNOWN = 0,

        [Description("PCI")]
        BUS_PCI = 1,

        [Description("UEFI")]
        BUS_UEFI = 2,

        [Description("USB")]
        BUS_USB = 3,

        [Description("SCSI")]
        BUS_SCSI = 4,

        [Description("1394")]
        BUS_1394 = 5,

        [Description("SBP2")]
        BUS_SBP2 = 6,

        [Description("PCMCIA")]
        BUS_PCMCIA = 7,

        [Description("IDE")]
        BUS_IDE = 8,

        [Description("ISAPNP")]
        BUS_ISAPNP = 9,

        [Description("SD")]
        BUS_SD = 10,

        [Description("ACPI")]
        BUS_ACPI = 11,

        [Description("HID")]
        BUS_HID = 12,

        [Description("PNP")]
        BUS_PNP = 13,

        [Description("SWC")]
        BUS_SWC = 14,

        [Description("SWD")]
        BUS_SWD = 15,

        [Description("USBSTOR")]
        BUS_USBSTOR = 16,

        [Description("USBPRINT")]
        BUS_USBPRINT = 17,

        /// <summary>
        /// Storage Class Device
        /// </summary>
        [Description("STORAGE")]
        BUS_STORAGE = 18,

        /// <summary>
        /// Monitor, HDMI, DisplayPort
        /// </summary>
        [Description("DISPLAY")]
        BUS_DISPLAY = 19,

        /// <summary>
        /// Bluetooth
        /// </summary>
        [Description("BTH")]
        BUS_BTH = 20,

        /// <summary>
        /// Generic and can appear on multiple buses as indicated by *
        /// </summary>
        [Description("Generic and can appear on multiple buses as indicated by *")]
        BUS_GENERIC = 21,

        /// <summary>
        /// New members go after the highest value so that the earlier numbers stay stable.
        /// </summary>
        [Description("GUID")]
        BUS_GUID = 22
    }
}
