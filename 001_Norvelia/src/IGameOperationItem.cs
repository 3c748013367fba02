/*
 * Interface for game operation items that accept an integer sequence number.
 */
using TorlaNex.MightAndMayhem.Client.Models;

public interface IGameOperationItem
{
    void SetSequence(int seq);
}
