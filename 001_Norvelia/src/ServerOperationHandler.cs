/*
 * Delegate type for callbacks that receive one server operation item model.
 */
using TorlaNex.MightAndMayhem.Client.Models;

public delegate void ServerOperationHandler(ServerOperationItemModel op);
