using System.Net;
using System.Net.Mail;

public class ObmenoEMail
{
    /// <summary>
    /// Sends one HTML message to the SMTP server and port of the settings, logged in with the
    /// user name and password, over TLS (STARTTLS) when UseSSL is set.
    /// </summary>
    public static void Send(EmailSettings sett, string msg, string subj)
    {
        // When no sender address is set, the login user name doubles as the From address.
        // Recipients may be separated by ';' as CDO took them.
        using (MailMessage mailMsg = new MailMessage(string.IsNullOrEmpty(sett.FromAddress) ? sett.UserName : sett.FromAddress, sett.ToAddress.Replace(';', ','), subj, msg))
        using (SmtpClient client = new SmtpClient(sett.MailServer, sett.PortNo))
        {
            mailMsg.IsBodyHtml = true;
            client.Credentials = new NetworkCredential(sett.UserName, sett.Password);
            client.EnableSsl = sett.UseSSL;
            client.Send(mailMsg);
        }
    }
}

public struct EmailSettings
{
    public string MailServer { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }
    public int PortNo { get; set; }
    public string FromAddress { get; set; }
    public string ToAddress { get; set; }
    public bool UseSSL { get; set; }
    
    public bool EnableMailCache { get; set; }
    public int CacheSize { get; set; }
    public int MailExpireTime { get; set; }
    public int RetryInterval { get; set; }

    public bool GroupEmails { get; set; }
    public int MaxEmailsInGroup { get; set; }
    public int MaxSendDelay { get; set; }

    /// <summary>
    /// The parameter only exists because a struct cannot declare a parameterless constructor; its
    /// value is ignored.
    /// </summary>
    public EmailSettings(bool foo)
    {
        this = new EmailSettings();
        MailServer = "smtp.gmail.com";
        PortNo = 465;
        UserName = "feedback@mailhost.example";
        UseSSL = true;
        Password = "<PASSWORD>";
        ToAddress = null;
        EnableMailCache = false;
        CacheSize = 100;
        // Durations here are in seconds: 12 * 60 * 60 = 43200.
        MailExpireTime = 12 * 60 * 60; //12 hours
        RetryInterval = 10 * 60; //seconds
        GroupEmails = false;
        MaxEmailsInGroup = 10;
        MaxSendDelay = 5;
    }

    /// <summary>
    /// A struct is already copied on assignment, so this returns a copy field by field.
    /// </summary>
    public EmailSettings Clone()
    {
        return (EmailSettings)this.MemberwiseClone();
    }
}
