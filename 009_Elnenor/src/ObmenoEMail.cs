using System.Web.Mail;

public class ObmenoEMail
{
    /// <summary>
    /// Sends one HTML message through System.Web.Mail, with SMTP server, port, credentials and SSL
    /// passed as CDO configuration fields on the message itself.
    /// </summary>
    public static void Send(EmailSettings sett, string msg, string subj)
    {
        MailMessage mailMsg = new MailMessage();
        mailMsg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserver", sett.MailServer);
        mailMsg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", sett.PortNo.ToString());
        // Value 2 makes CDO send over the network to the SMTP server given above, not through a
        // local pickup directory.
        mailMsg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusing", "2");
        mailMsg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
        mailMsg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", sett.UserName);
        mailMsg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", sett.Password);
        mailMsg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpusessl", sett.UseSSL ? "true" : "false");
        // When no sender address is set, the login user name doubles as the From address.
        mailMsg.From = string.IsNullOrEmpty(sett.FromAddress) ? sett.UserName : sett.FromAddress;
        mailMsg.To = sett.ToAddress;
        mailMsg.Subject = subj;
        mailMsg.BodyFormat = MailFormat.Html;
        mailMsg.Body = msg;
        // SmtpServer is static, so this host:port setting is shared by every send in the process.
        SmtpMail.SmtpServer = sett.MailServer + ":" + sett.PortNo.ToString();
        SmtpMail.Send(mailMsg);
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
