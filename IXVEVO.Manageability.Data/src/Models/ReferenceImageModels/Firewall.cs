/*
 * Declares a sealed Product subtype that adds no members of its own.
 */
namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    public sealed class Firewall : Product
    {
    }
}
