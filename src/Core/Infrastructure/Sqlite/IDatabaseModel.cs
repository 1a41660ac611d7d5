/*
 * Gives a stored model a settable Id of the generic key type.
 */
namespace Shared.Core.Infrastructure.Sqlite 
{
    public interface IDatabaseModel<KeyType>
    {
        KeyType Id { get; set; }
    }
}
