/*
 * Drives the Connect and About screens end to end. Each UI test pops to home, taps the CONNECT
 * tile, fills the sign-up entries and clicks SUBMIT. It then checks the view model's message and,
 * through a MailChimp client built with the app's own key and list, what the list holds. SignUp
 * clears the message before clicking so that waiting for a non-null message waits for this
 * submission. Other tests tap the social icons with console output captured, follow the About bar
 * icon, and call MailService directly.
 */
using MailChimp.Net;
using RentaVik.Services;
using RentaVik.ViewModels;
using RentaVik.Views;

namespace RentaVik.Tests;

public class ConnectAboutTests
{
    private static async Task<ConnectPage> OpenConnectFromHomeTile()
    {
        var home = await TestHost.Home();
        // The tile is the first Frame that holds a CONNECT label and also has a gesture
        // recognizer, which skips a frame that only shows the text; Tap then requires exactly one
        // TapGestureRecognizer on it.
        var tile = TestHost.All<Frame>(home).First(f => TestHost.All<Label>(f).Any(l => l.Text == "CONNECT") && f.GestureRecognizers.Count > 0);
        TestHost.Tap(tile);
        return await TestHost.WaitForTop<ConnectPage>();
    }

    private static async Task SignUp(ConnectPage page, string first, string last, string email)
    {
        page.FindByName<Entry>("FirstName").Text = first;
        page.FindByName<Entry>("LastName").Text = last;
        page.FindByName<Entry>("email").Text = email;
        var viewModel = (ConnectViewModel)page.BindingContext;
        // Resetting to null makes the wait below meaningful: otherwise a message left by an
        // earlier call in the same test would satisfy the condition at once.
        viewModel.message = null;
        TestHost.All<Button>(page).Single(b => b.Text == "SUBMIT").SendClicked();
        await TestHost.WaitFor(() => viewModel.message != null, "the sign-up's message");
        // The message must also be on screen, as exactly one visible label with the same text.
        Assert.Single(TestHost.All<Label>(page), l => l.IsVisible && l.Text == viewModel.message);
    }

    /// <summary>
    /// Reads the list's members with the app's key and list id; gives null when the address is
    /// absent, and SingleOrDefault throws if it appears twice.
    /// </summary>
    private static async Task<MailChimp.Net.Models.Member> Member(string email) =>
        (await new MailChimpManager(MailService.APIKey).Members.GetAllAsync(MailService.listID)).SingleOrDefault(m => m.EmailAddress == email);

    [Fact]
    public async Task Sign_up_adds_the_member_to_the_list_thanks_and_hides_submit()
    {
        var page = await OpenConnectFromHomeTile();

        await SignUp(page, "Ada", "Lovelace", "ada@example.org");

        var submit = TestHost.All<Button>(page).Single(b => b.Text == "SUBMIT");
        Assert.Equal("Thank you for signing up!", ((ConnectViewModel)page.BindingContext).message);
        // A successful sign-up hides SUBMIT, while the failure paths in the next test keep it
        // visible.
        Assert.False(submit.IsVisible);
        var member = await Member("ada@example.org");
        Assert.Equal("Lovelace", member.MergeFields["LNAME"].ToString());
        Assert.Equal(MailChimp.Net.Models.Status.Subscribed, member.Status);
    }

    [Fact]
    public async Task Sign_up_shows_each_validation_message_and_the_server_error_keeping_submit()
    {
        var page = await OpenConnectFromHomeTile();
        var submit = TestHost.All<Button>(page).Single(b => b.Text == "SUBMIT");

        // A last name of a single space must be rejected as missing, so whitespace-only fields
        // fail before the email check.
        await SignUp(page, "Ada", " ", "ada@example.org");
        Assert.Equal("Please specify valid values in all fields.", ((ConnectViewModel)page.BindingContext).message);
        // With both names valid, an address without a domain suffix must give the email message
        // instead.
        await SignUp(page, "Ada", "Lovelace", "ada@example");
        Assert.Equal("Please enter valid email.", ((ConnectViewModel)page.BindingContext).message);
        // This address must be refused by the list server, so the message starts with the apology
        // and no member is created.
        await SignUp(page, "Gone", "Away", "gone@example.org");
        Assert.StartsWith("Sorry, there was a problem", ((ConnectViewModel)page.BindingContext).message);
        Assert.True(submit.IsVisible);
        Assert.Null(await Member("gone@example.org"));
    }

    [Fact]
    public async Task Social_icons_call_the_browser_and_log_its_failure_here()
    {
        var page = await OpenConnectFromHomeTile();
        var log = new StringWriter();
        var console = Console.Out;
        // Output is redirected so the logged failures can be counted; the finally block restores
        // the original writer even if the wait times out.
        Console.SetOut(log);
        try
        {
            foreach (var icon in new[] { "facebook.png", "instagram.png", "twitter.png", "pinterest.png", "tiktok.png" })
                TestHost.Tap(TestHost.Icon(page, icon));
            // Each of the five taps must leave one line starting with the GoTo tag; WaitFor polls
            // every 25 ms for up to 200 rounds, about five seconds.
            await TestHost.WaitFor(() => log.ToString().Split('\n').Count(l => l.StartsWith("[ConnectViewModel.GoTo")) == 5, "five logged failures");
        }
        finally
        {
            Console.SetOut(console);
        }
        // A failed browser call must not navigate, so Connect stays on top.
        Assert.Same(page, TestHost.Top);
    }

    [Fact]
    public async Task About_shows_the_app_version_and_the_bars_navigate()
    {
        var connect = await OpenConnectFromHomeTile();
        TestHost.Tap(TestHost.Icon(connect, "aboutbottomnav.png"));
        var about = await TestHost.WaitForTop<AboutPage>();

        var texts = TestHost.All<Label>(about).Select(l => l.Text).ToList();
        // The version is the label right after the App Version caption in visual-tree order.
        Assert.Equal("1.0.0", texts[texts.IndexOf("App Version: ") + 1]);

        TestHost.Tap(TestHost.Icon(about, "home.png"));
        var home = await TestHost.WaitForTop<NavigationPage>();
        Assert.IsType<MainViewPage>(home.CurrentPage);
    }

    [Fact]
    public async Task Names_are_sent_only_when_both_are_given_and_the_md5_is_upper_hex()
    {
        // Reading App starts the app and its server once before services are called directly.
        _ = TestHost.App;
        Assert.Equal("5BFCF2D8E394674550332640D72DB509", MailService.CreateMD5("ada@example.org"));

        // With the last name null the call still succeeds, but no merge fields are sent, so the
        // member has none.
        Assert.True(await MailService.AddSubscriberToCampaignList("solo@example.org", "Solo", null));
        Assert.Null((await Member("solo@example.org")).MergeFields);
    }
}
