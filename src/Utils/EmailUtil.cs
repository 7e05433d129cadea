/*
 * Opens the device's mail client through a mailto link. The subject holds the app version and a
 * platform name, and callers can fill the body with the device report from getDefalutContent.
 */
using System;
using System.Text;
using UnityEngine;

public class EmailUtil
{
    public EmailUtil()
    { }

    public static void ContactUs(string content)
    {
        string emailAddress = "support@game-studio.example";
        string platformName = string.Empty;
        // The platform name is fixed to Android whatever platform is running.
        platformName = "Android";

        string subject = "PuzzleBox V" + Application.version + " " + platformName;

        SendEmail(emailAddress, subject, content);
    }

    public static void SendEmail(string email, string subject, string body)
    {
        subject = MyEscapeURL(subject);
        body = MyEscapeURL(body);
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);

    }

    private static string MyEscapeURL(string url)
    {
        string escapeUrl = WWW.EscapeURL(url).Replace("+", "%20");

        return escapeUrl;
    }

    public static string getDefalutContent()
    {
        string defaultContent = string.Empty;
        StringBuilder deviceMessageBuilder = new StringBuilder();
        deviceMessageBuilder.AppendLine("--------------------------");
        deviceMessageBuilder.AppendLine("Please don't delete the important info below!");

        deviceMessageBuilder.AppendLine("Version=" + Application.version + " native=13");


        deviceMessageBuilder.AppendLine("UDID=" + SystemInfo.deviceUniqueIdentifier);
        deviceMessageBuilder.AppendLine("os Ver=" + SystemInfo.operatingSystem);
        deviceMessageBuilder.AppendLine("Model=" + SystemInfo.deviceModel);
        
        // Only whole hours of the UTC offset are used, so minutes are dropped. For example, +8
        // gives "GMT+0800(CST)", and the "(CST)" suffix is always appended.
        int hours = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).Hours;
        string ss = string.Empty;
        if (hours > 0)
        {
            ss = "+";
        }

        string defaultTimeZone = "GMT" + ss + "0" + hours + "00(CST)"; ;

        deviceMessageBuilder.AppendLine("TimeZone=" + defaultTimeZone);
        deviceMessageBuilder.AppendLine("Screen=" + Screen.width + "x" + Screen.height);
        deviceMessageBuilder.AppendLine("Language=" + Application.systemLanguage);

        defaultContent = deviceMessageBuilder.ToString();
        return defaultContent;
    }
}
