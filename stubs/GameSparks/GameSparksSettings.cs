// Stand-in for the GameSparks SDK's GameSparksSettings asset: only the API key, which src compares with its key names.
using UnityEngine;

public class GameSparksSettings : ScriptableObject
{
    public const string DefaultApiKey = "YOUR_PROD_API_KEY";

    // A test may set another key (e.g. "YOUR_DEV_API_KEY" shows the main screen's debug panel); Host.Reset restores it.
    public static string ApiKey { get; set; } = DefaultApiKey;
}
