/*
 * Opens the device's mail client with a support inquiry already filled in. It has a fixed subject
 * and a body carrying the device model and OS version twice: once in the form for the user, and
 * once under a do-not-delete marker, with blank lines left for the user's description.
 */
using UnityEngine;
using System;

public class OpenMailer {
    private const string targetMailAdress = "support@inquiry.example";
    private const string NewLine  = "\n";
    private static string deviceName;
    private static string OSVersion;

    //※件名のタイトルを編集して下さい。
    private static string subject = "【養うアプリ】問い合わせ";
    
    public static void OpenMail()
    {
        // Device info is read on each call and kept in the static fields.
        deviceName = SystemInfo.deviceModel;
        OSVersion = SystemInfo.operatingSystem;

        //本文を整形
        string body = NewLine;
        body += "【端末名】:" + deviceName + NewLine;
        body += "【OSバージョン】:" + OSVersion + NewLine;
        body += "【発生している現象】（画面やエラーなど詳細をご記載ください）:" + NewLine; 
        body += NewLine;
        body += NewLine;
        body += NewLine;
        body += NewLine;
        body += NewLine;
        body += NewLine;
        body += "*以下は削除しないでください:" + NewLine;
        body += deviceName + NewLine;
        body += OSVersion + NewLine;

        //URLで使えない文字をエンコードに置き換え
        body = Uri.EscapeDataString(body);
        var escapedSubject = Uri.EscapeDataString(subject);

        Application.OpenURL("mailto:" + targetMailAdress
            + "?subject=" + escapedSubject
            + "&body=" + body);
    }
}
