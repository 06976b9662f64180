using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Xml;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners.UdpDiscovery;
using Fentevo.Stubs.CloudUsersManagement;
using Xunit;

namespace Backend.Tests.DbMaintenance;

/// <summary>
/// Each DbMaintenanceConsole command, run as the program runs (its own process, --&lt;Command&gt; switches),
/// on a SQLite database made by the test.
/// </summary>
public class DbMaintenanceConsoleTests : IDisposable
{
    // AccessCollectionType values
    const int TimeAttendance = 0, AccessControl = 2;

    /// <summary>
    /// xUnit makes a new class instance for each test, so every test gets its own work folder and
    /// database, which Dispose deletes.
    /// </summary>
    readonly DbMaintenanceTool tool = new();

    public void Dispose() => tool.Dispose();

    int Group(string name, int type) => tool.Insert("AccessesCollections", new { Name = name, Type = type });

    int User(string firstname, string lastname) => tool.Insert("Users", new { Firstname = firstname, Lastname = lastname });

    /// <summary>A user's access revision at the date, holding the groups in this order.</summary>
    int Revision(int userId, DateTime date, params int[] groupIds)
    {
        // The revision row comes first because each UserAccessGroup row refers to its id; groups
        // (ta, door) give two link rows in that order, and their ascending Id is the order
        // GroupsOf reports.
        int revisionId = tool.Insert("AccessRevisions", new { GroupId = 0, UserId = userId, RevisionDate = date, RevisionMessage = "test" });
        foreach (int groupId in groupIds)
            tool.Insert("UserAccessGroup", new { codeksuid = userId, aid = groupId, AccessRevisionId = revisionId, Deleted = false });
        return revisionId;
    }

    /// <summary>
    /// Deleted = 0 skips links a command marked deleted, and ORDER BY Id keeps insertion order, so
    /// [door, team] shows team was appended after door; Convert.ToInt32 turns SQLite's 64-bit
    /// integers into int for the comparisons.
    /// </summary>
    List<int> GroupsOf(int revisionId) =>
        tool.Query("SELECT aid FROM UserAccessGroup WHERE AccessRevisionId = @revisionId AND Deleted = 0 ORDER BY Id", new { revisionId })
            .Select(Convert.ToInt32).ToList();

    /// <summary>
    /// The program's output becomes the assertion message, so a failed run shows what it printed.
    /// </summary>
    void AssertRan((int ExitCode, string Output) run) => Assert.True(run.ExitCode == 0, run.Output);

    [Fact]
    public void RemoveTaGroupsFromUsersDropsTheTaGroupsOfEachUsersNewestRevision()
    {
        tool.CreateDatabase();
        int ta = Group("Morning shift", TimeAttendance), door = Group("Main door", AccessControl);
        int ana = User("Ana", "Novak"), bor = User("Bor", "Kos");
        // Ana has two revisions holding the same groups, so only the date tells the command which
        // one to change.
        int anaOld = Revision(ana, new DateTime(2020, 1, 1), ta, door);
        int anaNewest = Revision(ana, new DateTime(2021, 1, 1), ta, door);
        int borNewest = Revision(bor, new DateTime(2021, 1, 1), door);

        AssertRan(tool.Run("--RemoveTaGroupsFromUsers"));

        // Only Ana's 2021 revision loses its time and attendance group, while her 2020 revision
        // keeps both; Bor's newest revision has no such group and stays as it was.
        Assert.Equal(new[] { door }, GroupsOf(anaNewest));
        Assert.Equal(new[] { ta, door }, GroupsOf(anaOld));
        Assert.Equal(new[] { door }, GroupsOf(borNewest));
    }

    [Fact]
    public void CopyTaGroupsFromRevisionAddsTheSourceRevisionsUserGroupsToTheTarget()
    {
        tool.CreateDatabase();
        int team = Group("Team A", TimeAttendance), door = Group("Main door", AccessControl), garage = Group("Garage", AccessControl);
        int ana = User("Ana", "Novak");
        int source = Revision(ana, new DateTime(2020, 1, 1), team, garage);
        int target = Revision(ana, new DateTime(2021, 1, 1), door);

        // The dates are written as yyyy-MM-dd and match the RevisionDate of the source and the
        // target.
        AssertRan(tool.Run("--CopyTaGroupsFromRevision", "--SourceRevisionDate", "2020-01-01", "--TargetRevisionDate", "2021-01-01"));

        // only time and attendance groups are copied, after the target's own
        Assert.Equal(new[] { door, team }, GroupsOf(target));
        // The source keeps its own groups, and its access control group garage is not carried over
        // to the target.
        Assert.Equal(new[] { team, garage }, GroupsOf(source));
    }

    [Fact]
    public void CopyTaGroupsFromRevisionWithoutSourceDateChangesNothing()
    {
        tool.CreateDatabase();
        int team = Group("Team A", TimeAttendance), door = Group("Main door", AccessControl);
        int ana = User("Ana", "Novak");
        Revision(ana, new DateTime(2020, 1, 1), team);
        int target = Revision(ana, DateTime.Today, door);

        var run = tool.Run("--CopyTaGroupsFromRevision");

        // A missing parameter still ends with exit code 0, so the test checks the printed message
        // and that the target's groups are unchanged.
        AssertRan(run);
        Assert.Contains("Missing SourceRevisionDate parameter", run.Output);
        Assert.Equal(new[] { door }, GroupsOf(target));
    }

    [Fact]
    public void WriteUpdatesExpiryDateToFileWritesCodeksInfoXml()
    {
        tool.CreateDatabase();

        AssertRan(tool.Run("--WriteUpdatesExpiryDateToFile"));

        var doc = new XmlDocument();
        // The file is written to the work folder, which is the process's working directory.
        doc.Load(Path.Combine(tool.WorkDir, "CodeksInfo.xml"));
        Assert.False(string.IsNullOrEmpty(doc.SelectSingleNode("/CodeksInfo/CodeksVersion")?.InnerText));
        Assert.True(DateTime.TryParse(doc.SelectSingleNode("/CodeksInfo/Timestamp")?.InnerText, out _));
        // no activated core licence: no updates expiry date
        Assert.Equal("0001-01-01", doc.SelectSingleNode("/CodeksInfo/UpdatesExpireDate")?.InnerText);
    }

    [Fact]
    public void CloudUserRegistrationStoresTheMqttAccountTheCloudConfirms()
    {
        tool.CreateDatabase();
        using var cloud = new CloudUsersManagementStandIn();
        tool.Insert("Settings", new { codekskey = "MqttUserManagementUrl", Value = cloud.Url });

        var run = tool.RunOnTerminal([("confirmation code:", cloud.ConfirmationCode)],
            "--CloudUserRegistration", "--Firstname", "Ana", "--Lastname", "Novak", "--Email", "ana@example.com",
            "--Comment", "Office hub", "--SystemName", "Test system");

        AssertRan(run);
        Assert.Contains("Registration successfull", run.Output);
        Assert.Equal(("Ana", "Novak", "ana@example.com"), (cloud.RegisteredUser.FirstName, cloud.RegisteredUser.LastName, cloud.RegisteredUser.Email));
        // Scalar uses Single, so this throws unless exactly one Settings row has the key.
        string Setting(string key) => tool.Scalar("SELECT Value FROM Settings WHERE codekskey = @key", new { key }) as string;
        Assert.Equal(cloud.MqttClientId, Setting("MqttClientId"));
        Assert.Equal(cloud.MqttUsername, Setting("MqttUsername"));
        Assert.Equal("Test system", Setting("company_name"));
    }

    [Fact]
    public void CloudUserRegistrationWithAWrongCodeStoresNoMqttAccount()
    {
        tool.CreateDatabase();
        using var cloud = new CloudUsersManagementStandIn();
        tool.Insert("Settings", new { codekskey = "MqttUserManagementUrl", Value = cloud.Url });

        var run = tool.RunOnTerminal([("confirmation code:", "000000")],
            "--CloudUserRegistration", "--Firstname", "Ana", "--Lastname", "Novak", "--Email", "ana@example.com",
            "--Comment", "Office hub", "--SystemName", "Test system");

        // The exit code is not checked here, only the printed failure.
        Assert.Contains("Registration failed", run.Output);
        // Query rather than Scalar, because the MqttClientId row may be missing; DoesNotContain
        // passes on an empty list too.
        Assert.DoesNotContain(cloud.MqttClientId, tool.Query("SELECT Value FROM Settings WHERE codekskey = 'MqttClientId'"));
    }

    [Fact]
    public void FindCodeksReportsTheCodeksThatAnnouncesItself()
    {
        // A random hostname proves the output came from this announcement and not from another
        // Codeks on the network.
        string hostname = "codeks-" + Guid.NewGuid().ToString("N")[..8];
        using var stop = new CancellationTokenSource();
        // the answering side: a Codeks announcing itself on the discovery port, from loopback
        var codeks = Task.Run(() =>
        {
            using var udp = new UdpClient();
            // The announcement repeats until the finder's run is over, so a packet sent before the
            // finder starts listening does no harm.
            while (!stop.IsCancellationRequested)
            {
                var message = new UdpDiscoveryMessage
                {
                    DiscoveryAction = UdpDiscoveryMessage.DiscoveryActions.Announcing,
                    Hostname = hostname,
                    FentevoApplication = FentevoApplications.Codeks,
                    IPAddresses = ["127.0.0.1"],
                    ServiceUrl = "http://127.0.0.1:9090",
                    ServicePort = 9090
                };
                // The message is serialized to JSON, encoded as UTF-8 and encrypted with the key
                // Crypto.GetAesKeyFromTime gives for the current time.
                byte[] data = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message)), Crypto.GetAesKeyFromTime(DateTime.Now));
                // Sent to loopback on port 12153, the port the finder listens on.
                udp.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, 12153));
                // the finder handles what it received after 2 s without packets
                stop.Token.WaitHandle.WaitOne(3000);
            }
        });

        // --NoDatabase lets the command run without CreateDatabase; Run blocks until the program
        // exits.
        var run = tool.Run("--NoDatabase", "--FindCodeks");
        // Cancelling wakes the sender's WaitOne at once, and waiting for the task disposes its
        // UdpClient before the test ends.
        stop.Cancel();
        codeks.Wait();

        AssertRan(run);
        Assert.Contains("Discovery message", run.Output);
        Assert.Contains(hostname, run.Output);
    }

    /// <summary>Where MailFileHandler stores a mail: WebRoot/assets beside the program.</summary>
    static string StoragePath(string mailType, DateTime transferredOn, int id) =>
        Path.Combine(DbMaintenanceTool.ToolDir, "WebRoot", "assets", mailType + "s", transferredOn.ToString("yyyy_MM"), transferredOn.ToString("dd"), id.ToString("D10"));

    [Fact]
    public void MoveMailContentWritesMailsToFilesAndClearsThemInTheDatabase()
    {
        tool.CreateDatabase();
        // For this day and id 1, StoragePath gives
        // WebRoot/assets/ReceivedMails/2019_03/04/0000000001 under the tool folder.
        var day = new DateTime(2019, 3, 4, 10, 30, 0);
        byte[] eml = Encoding.ASCII.GetBytes("Subject: Offer\r\n\r\nSee the offer.\r\n"), pdf = [1, 2, 3, 4];
        int received = tool.Insert("ReceivedMails", new { Message = eml, HtmlContent = "<p>See the offer.</p>", TransferredOn = day, Subject = "Offer" });
        int offer = tool.Insert("ReceivedMailAttachments", new { ReceivedMailId = received, FileName = "offer.pdf", MimeType = "application/pdf", Content = pdf });
        // An executable with application/octet-stream, expected to be refused when files are
        // saved.
        int program = tool.Insert("ReceivedMailAttachments", new { ReceivedMailId = received, FileName = "setup.exe", MimeType = "application/octet-stream", Content = pdf });
        int sent = tool.Insert("SentMails", new { Message = eml, HtmlContent = "<p>Thanks.</p>", TransferredOn = day, Subject = "Re: Offer" });
        int sheet = tool.Insert("SentMailAttachments", new { SentMailId = sent, FileName = "prices.xlsx", MimeType = "application/vnd.ms-excel", Content = pdf });
        string receivedDir = StoragePath("ReceivedMail", day, received), sentDir = StoragePath("SentMail", day, sent);
        // The mail folders sit in the tool's own folder rather than the work folder, so Dispose
        // does not remove them and the finally block must.
        try
        {
            AssertRan(tool.Run("--MoveMailContent"));

            Assert.Equal(eml, File.ReadAllBytes(Path.Combine(receivedDir, received.ToString("D10") + ".eml")));
            Assert.Equal("<p>See the offer.</p>", File.ReadAllText(Path.Combine(receivedDir, received.ToString("D10") + ".html")));
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(receivedDir, "offer.pdf")));
            Assert.False(File.Exists(Path.Combine(receivedDir, "setup.exe")));
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(sentDir, "prices.xlsx")));
            Assert.Equal(eml, File.ReadAllBytes(Path.Combine(sentDir, sent.ToString("D10") + ".eml")));

            Assert.Null(tool.Scalar("SELECT Message FROM ReceivedMails WHERE Id = @received", new { received }));
            Assert.Null(tool.Scalar("SELECT HtmlContent FROM ReceivedMails WHERE Id = @received", new { received }));
            // The mail row keeps the folder its content was moved to.
            Assert.Equal(receivedDir, tool.Scalar("SELECT MailStoragePath FROM ReceivedMails WHERE Id = @received", new { received }));
            // Both attachments lose their content, including the one that was not saved to a file.
            Assert.Equal(new object[] { null, null }, tool.Query("SELECT Content FROM ReceivedMailAttachments WHERE Id IN (@offer, @program) ORDER BY Id", new { offer, program }));
            // an attachment that could not be saved keeps the reason in its name
            Assert.Equal("setup.exe (file format not allowed)", tool.Scalar("SELECT FileName FROM ReceivedMailAttachments WHERE Id = @program", new { program }));
            Assert.Null(tool.Scalar("SELECT Message FROM SentMails WHERE Id = @sent", new { sent }));
            Assert.Null(tool.Scalar("SELECT Content FROM SentMailAttachments WHERE Id = @sheet", new { sheet }));
        }
        finally
        {
            // Only folders that were created are deleted, so a failed run does not raise a second
            // error here.
            foreach (var dir in new[] { receivedDir, sentDir }) if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void CopyMailContentWritesMailsToFilesAndLeavesTheDatabaseAsItWas()
    {
        tool.CreateDatabase();
        var day = new DateTime(2019, 3, 5, 8, 0, 0);
        byte[] eml = Encoding.ASCII.GetBytes("Subject: Order\r\n\r\nOne more.\r\n"), pdf = [5, 6, 7];
        int received = tool.Insert("ReceivedMails", new { Message = eml, HtmlContent = "<p>One more.</p>", TransferredOn = day, Subject = "Order" });
        int order = tool.Insert("ReceivedMailAttachments", new { ReceivedMailId = received, FileName = "order.pdf", MimeType = "application/pdf", Content = pdf });
        string receivedDir = StoragePath("ReceivedMail", day, received);
        try
        {
            // Copying writes the same files as moving; the assertions below check the rows still
            // hold the message, the HTML and the attachment bytes.
            AssertRan(tool.Run("--CopyMailContent"));

            Assert.Equal(eml, File.ReadAllBytes(Path.Combine(receivedDir, received.ToString("D10") + ".eml")));
            Assert.Equal(pdf, File.ReadAllBytes(Path.Combine(receivedDir, "order.pdf")));
            Assert.Equal(eml, (byte[])tool.Scalar("SELECT Message FROM ReceivedMails WHERE Id = @received", new { received }));
            Assert.Equal("<p>One more.</p>", tool.Scalar("SELECT HtmlContent FROM ReceivedMails WHERE Id = @received", new { received }));
            Assert.Equal(pdf, (byte[])tool.Scalar("SELECT Content FROM ReceivedMailAttachments WHERE Id = @order", new { order }));
        }
        finally
        {
            if (Directory.Exists(receivedDir)) Directory.Delete(receivedDir, true);
        }
    }
}
