/*
 * Lets a GameSparks device authentication request carry a caller-chosen deviceId; the old entry is
 * removed first because Dictionary.Add throws on a duplicate key.
 */
using GameSparks.Api.Requests;
using System.Collections.Generic;

public class ExtendedDeviceAuthentication : DeviceAuthenticationRequest
{
    public ExtendedDeviceAuthentication() : base()
    {
    }

    public void SetId(string id)
    {
        Dictionary<string, object> jsonData = (Dictionary<string, object>)this.JSONData;

        jsonData.Remove("deviceId");
        jsonData.Add("deviceId", id);
    }
}
