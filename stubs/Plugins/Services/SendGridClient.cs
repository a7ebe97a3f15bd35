// Stand-in for the SendGrid mail service the game sends its trace logs through; what it would send goes to its log file.
using System.Collections.Generic;

/// <summary>
/// The SendGrid mail client: each mail (subject and body) is written as one JSON line to
/// <c>&lt;persistentDataPath&gt;/services/sendgrid.log</c>.
/// </summary>
public class SendGridClient
{
    private const string Service = "sendgrid";

    private static SendGridClient _instance;

    #region Properties

    /// <summary>The client.</summary>
    public static SendGridClient Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SendGridClient();
            }
            return _instance;
        }
    }

    #endregion

    #region Methods

    /// <summary>Sends a mail to the support address.</summary>
    public void SendEmail(string subject, string body)
    {
        ServiceLog.Write(Service, "mail", new Dictionary<string, object>
        {
            { "subject", subject },
            { "body", body }
        });
    }

    #endregion
}
