/*
 * Posts the application guid, device type, game version and server type to a server-info endpoint
 * and stores the reply as NetworkManager._serverInfo. The IPv4 address is tried first, and the
 * IPv6 one only if that request fails; IsIPv6 records that the fallback answered. Complete stays
 * false when both fail, so callers can test it after the coroutine ends.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

public class GameValidator
{
    public static bool Complete = false;
    public static bool IsIPv6 = false;

    public GameValidator() { }

    public static IEnumerator StartGameValidation()
    {

        var form = new WWWForm();
        form.AddField("ag", AuthManager.ApplicationGuid.ToString());
        form.AddField("pi", (int)Game.DeviceTypeID);
        form.AddField("av", ManagerInit.GameVersionCode);
        form.AddField("st", (int)NetworkManager._serverType);

        Debug.Log("Requesting Server Info on [IPv4]");

        using (UnityWebRequest www = UnityWebRequest.Post("http://server-info.example/default.aspx", form))
        {
            // Yields until the request finishes; isError reports network failures, not HTTP error
            // statuses.
            yield return www.Send();
            if (www.isError)
            {
                Debug.LogFormat("IPv4 Request failed. Error [{0}]", www.error);
            }
            else
            {

                Debug.Log(string.Format("Server Info Received on IPv4 [{0}]", www.downloadHandler.text));
                NetworkManager._serverInfo = new TorlaNex.MightAndMayhem.Client.Data.ServerInfo(www.downloadHandler.text);
                Complete = true;
            }
        }

        if (!Complete)
        {
            // If it's not passed, try through IPv6
            Debug.LogFormat("Requesting Server Info on [IPv6]");
            // The same form is posted again to the fallback address.
            using (UnityWebRequest www = UnityWebRequest.Post("http://[2001:db8::10]/default.aspx", form))
            {

                yield return www.Send();
                if (www.isError)
                {
                    Debug.LogFormat("Requesting Server Info on [IPv6]. IPv4 Error [{0}]", www.error);
                }
                else
                {

                    IsIPv6 = true;
                    Debug.Log(string.Format("Server Info Received on IPv6 [{0}]", www.downloadHandler.text));
                    NetworkManager._serverInfo = new TorlaNex.MightAndMayhem.Client.Data.ServerInfo(www.downloadHandler.text);
                    Complete = true;
                }
            }
        }
    }
}
