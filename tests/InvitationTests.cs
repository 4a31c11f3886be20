/*
 * Runs an InvitationServer in-process for each test and points the game at it through the
 * WWW_SERVER environment variable. DEVICE_ID chooses which phone the game acts as. The constructor
 * finds a free loopback port before starting the server, and Dispose stops the server and clears
 * both variables so later tests run without them. Each test reads a device's code over HTTP, as a
 * friend would, then drives a home screen with typed commands to enter it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using GameServer;
using SimpleJSON;
using Xunit;

// Invitations through the invitation server's stand-in, run in-process on a free loopback port.
public class InvitationTests : IDisposable {
    readonly InvitationServer server = new InvitationServer();
    readonly string url;

    public InvitationTests() {
        // Port 0 lets the system pick a free port; the listener is stopped so that the server can
        // bind the same number.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        url = "http://127.0.0.1:" + port;
        server.Start(port);
        System.Environment.SetEnvironmentVariable("WWW_SERVER", url);
    }

    public void Dispose() {
        server.Stop();
        System.Environment.SetEnvironmentVariable("WWW_SERVER", null);
        System.Environment.SetEnvironmentVariable("DEVICE_ID", null);
    }

    // the code on a device's invite page, as a friend reads it
    string CodeOf(string device) {
        // The invite page answers with JSON whose code field holds that device's invitation code.
        using (HttpClient client = new HttpClient())
            return JSON.Parse(client.GetStringAsync(url + "/helicopter-race/invite/?di=" + device).Result)["code"].Value;
    }

    // a phone with the game freshly installed, on its home screen
    static void Home(string device) {
        System.Environment.SetEnvironmentVariable("DEVICE_ID", device);
        Play.Start("home");
    }

    static string EnterCode(string code) {
        // Types the code into the prompt's field, taps OK and waits a tenth of a second for the
        // server's reply.
        Play.Do("type " + code, "tap GUI/InvitnCode/OkBtn/Bg", "wait 0.1");
        return Play.Show();
    }

    [Fact]
    public void FriendAcceptsCodeAndInviterChecksFreeRD() {
        string code = CodeOf("phone-a");

        Home("phone-b");
        Assert.Contains("text GUI/InvitnCode/Desc: Enter invitation code and earn R$800!", Play.Show());
        string screen = EnterCode(code);
        Assert.Contains("text GUI/Desc: You earned R$800!", screen);
        Assert.Contains("text GUI/AddRDBtn/Title: R$800", screen);
        Assert.DoesNotContain("InvitnCode", screen);
        // A reload and a new home scene on the same preferences: the prompt stays gone and the
        // R$800 is kept.
        UnityEngine.Host.ReloadPlayerPrefs();
        UnityEngine.Host.LoadScene("home");
        screen = Play.Show();
        Assert.DoesNotContain("InvitnCode", screen);
        Assert.Contains("text GUI/AddRDBtn/Title: R$800", screen);

        Home("phone-a");
        // The inviter opens the shop, waits a second for it to slide in, then checks. The first
        // check credits R$800, and the second finds nothing new and leaves the balance as it was.
        Play.Do("tap GUI/AddRDBtn/Bg", "wait 1", "tap ShopGUI/View/CheckBtn/Bg", "wait 0.1");
        screen = Play.Show();
        Assert.Contains("text ShopGUI/View/Msg: You earned R$800!", screen);
        Assert.Contains("text ShopGUI/View/CurrBalance: R$800", screen);
        Play.Do("tap ShopGUI/View/CheckBtn/Bg", "wait 0.1");
        screen = Play.Show();
        Assert.Contains("text ShopGUI/View/Msg: No new accepted invitations yet", screen);
        Assert.Contains("text ShopGUI/View/CurrBalance: R$800", screen);
    }

    [Fact]
    public void RefusedCodes() {
        string code = CodeOf("phone-a");

        Home("phone-b");
        Assert.Contains("text GUI/InvitnCode/Desc: Error: Invalid invitation code", EnterCode("NOCODE"));
        Home("phone-a");
        Assert.Contains("text GUI/InvitnCode/Desc: Error: This is your own invitation code", EnterCode(code));
        Home("phone-b");
        Assert.Contains("You earned R$800!", EnterCode(code));
        Home("phone-b");
        // Home starts from a fresh preferences file, so phone-b shows R$0 here even though the
        // server refuses its second acceptance.
        string screen = EnterCode(code);
        Assert.Contains("text GUI/InvitnCode/Desc: Error: This device has already accepted an invitation", screen);
        Assert.Contains("text GUI/AddRDBtn/Title: R$0", screen);

        // With the server stopped the request fails: the prompt shows the connection error and
        // keeps its text field for another try.
        server.Stop();
        Home("phone-c");
        screen = EnterCode(code);
        Assert.Contains("text GUI/InvitnCode/Desc: Error: Please check internet connection", screen);
        Assert.Contains("gui TextField", screen);
    }
}
