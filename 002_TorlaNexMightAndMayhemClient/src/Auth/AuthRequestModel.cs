/*
 * Empty internal class with no members, so it carries no request data.
 */
using TorlaNex.Social.Models;
using TorlaNex.Network.Models;
using TorlaNex.Authentication.Client.Models;
namespace TorlaNex.MightAndMayhem.Client.Auth
{
    internal class AuthRequestModel
    {
    }
}
