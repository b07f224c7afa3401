/*
 * Declares TypeId, which storage calls and module updates use.
 */
namespace EtherCastLib
{
    public interface IEtherCastModule
    {
        string TypeId { get; }
    }
}
