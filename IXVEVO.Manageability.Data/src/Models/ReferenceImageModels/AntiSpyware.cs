namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// An antispyware product with no members of its own. Its data and behaviour come entirely from
    /// Product.
    /// </summary>
    public sealed class AntiSpyware : Product
    {
    }
}
