/*
 * Opens two external web pages in the default browser through Application.OpenURL, one per public
 * method.
 */
using UnityEngine;
public class OpenPatreon : MonoBehaviour
{
    public void OpenPatreonPage()
    {
        Application.OpenURL("https://patreon.com/examplestudio");
    }
    public void OpenDiscordPage()
    {
        Application.OpenURL("https://discord.gg/EXAMPLE_INVITE");
    }
}
