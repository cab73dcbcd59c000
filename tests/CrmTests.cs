// Connecting to CRM, finding a customer, showing more history, opening a
// record in CRM's web client; and the rules of the queries they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Office.InfoPath;
using Xunit;

namespace CRMCustomerJournal.Tests
{
    /// <summary>
    /// Each test drives a form the way a user would and checks the saved form data or the dialogs
    /// it shows. Connected and Found are internal static, so other test classes can start from a
    /// connected form or from one that already shows a found customer.
    /// </summary>
    public class CrmTests
    {
        private const string Root = "/my:myFields";
        private const string Variables = "/my:myFields/my:FormVariables";

        /// <summary>
        /// The first click on btnSave connects to CRM;
        /// ConnectingFillsTheListsAndClickingAgainDisconnects shows that a second click
        /// disconnects. With a null XPath, XmlForm.Click raises the button's event with the form's
        /// root node as its source.
        /// </summary>
        internal static XmlForm Connected()
        {
            // The demo records are passed to Host.Server before Host.Open. Tests that need a
            // different server setting change it between these two calls, as
            // AnUnreachableServerShowsItsMessage does.
            Host.Server(Records.Demo());
            XmlForm form = Host.Open();
            form.Click("btnSave", null);
            return form;
        }

        internal static XmlForm Found(string name)
        {
            XmlForm form = Connected();
            // Change sets the field's value first and then raises any changed handler registered
            // for the field's path. The search button therefore reads the name just typed.
            form.Change(Root + "/my:txtAccountName", name);
            form.Click("btnSearch", null);
            return form;
        }

        [Fact]
        public void ConnectingFillsTheListsAndClickingAgainDisconnects()
        {
            XmlForm form = Connected();
            Assert.Equal("true", form.Attribute(Variables, "LoggedOn"));
            Assert.Equal("Work Offline", form.Attribute(Variables + "/my:ButtonLogin", "ButtonCaption"));
            Assert.Equal("Megan Bowen", form.Attribute(Root + "/my:ComboBoxBindingGroup/my:UserCombo/my:Values", "Name"));
            Assert.Equal("Each", form.Attribute(Root + "/my:ComboBoxBindingGroup/my:UnitCombo/my:Values", "LookupDisplayString"));
            // XPath positions start at 1, so Values[2] is the last of the two priority options
            // counted here.
            Assert.Equal(2, form.Count(Root + "/my:PickListBindingGroup/my:CasePriorityList/my:Values"));
            Assert.Equal("Low", form.Attribute(Root + "/my:PickListBindingGroup/my:CasePriorityList/my:Values[2]", "Name"));

            form.Click("btnSave", null);
            Assert.Equal("false", form.Attribute(Variables, "LoggedOn"));
            Assert.Equal("Connect To CRM", form.Attribute(Variables + "/my:ButtonLogin", "ButtonCaption"));
        }

        [Fact]
        public void AnUnreachableServerShowsItsMessage()
        {
            Host.Server(Records.Demo());
            // The server name is changed after the demo records are in place, so only the
            // connection is expected to fail.
            Host.SetServerName("nosuchserver");
            XmlForm form = Host.Open();
            // Exactly one dialog is expected, answered with OK. Its text must equal the
            // AXConnectionError message, and the form stays disconnected with the Connect caption.
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click("btnSave", null);
                Assert.Equal(new[] { Host.Message("AXConnectionError") }, dialogs.Seen);
            }
            Assert.Equal("false", form.Attribute(Variables, "LoggedOn"));
            Assert.Equal("Connect To CRM", form.Attribute(Variables + "/my:ButtonLogin", "ButtonCaption"));
        }

        [Fact]
        public void OneMatchFillsEverySection()
        {
            XmlForm form;
            // Dialogs with no answers given records every dialog shown; the assertion below
            // requires that none appears when exactly one customer matches.
            using (Dialogs dialogs = new Dialogs())
            {
                // A fragment from inside the name, in other case, is expected to find only Alpha
                // Books and to fill the name box with its full name.
                form = Found("lpha b");
                Assert.Empty(dialogs.Seen);
            }
            Assert.Equal("Alpha Books", form.Value(Root + "/my:txtAccountName"));
            Assert.Equal("true", form.Attribute(Root, "fFormFilled"));
            Assert.Equal(Records.Alpha, form.Value(Variables + "/my:CustomerAccountID"));
            Assert.Equal("Alpha Books", form.Value(Root + "/my:SecGeneralProfile/my:GPFields/my:GPName"));
            Assert.Equal("Ann Lee", form.Value(Root + "/my:SecPrimaryContact/my:PrimaryContactFields/my:ContactName"));
            Assert.Contains("Talked about books", form.Value(Root + "/my:SecPreviousMeetingNotes/my:ChildrenPmNotes/my:PmNotes"));
            Assert.Equal("ORD-1", form.Value(Root + "/my:SecOrderSummaryActive/my:FieldsOrdersActive/my:OrderNo"));
            Assert.Equal("1", form.Value(Variables + "/my:TotalActiveOrders"));
            Assert.Equal("INV-1", form.Value(Root + "/my:SecOrdersInvoiced/my:FieldsOrderInvoiced/my:InvoiceId"));
            Assert.Equal("1", form.Value(Variables + "/my:TotalInvoicedOrders"));
            Assert.Equal("QUO-1", form.Value(Root + "/my:SectionQuote/my:FieldsQuote/my:QuoteNumber"));
            Assert.Equal("Desk Lamp", form.Value(Root + "/my:SectionQuote/my:FieldsQuote/my:SubSectionQuoteProduct/my:FieldsSubSectionProduct/my:ProductQuote"));
            Assert.Equal("Reading room", form.Value(Root + "/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:Topic"));
            Assert.Equal("Each", form.Value(Root + "/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:SubSectionProducts/my:FieldsProduct/my:Unit"));
            // Five won and three lost opportunities are listed by default, which is fewer than the
            // demo holds: the count tests below reach seven wins.
            Assert.Equal(5, form.Count(Root + "/my:SecOpportunitiesWon/my:FieldsOpportunitiesWon"));
            // The expected date is formatted with ToShortDateString under the test's current
            // culture, the same formatting the form is expected to use.
            Assert.Equal(new DateTime(2025, 2, 7).ToShortDateString(), form.Value(Root + "/my:SecOpportunitiesWon/my:FieldsOpportunitiesWon/my:CloseDateWin"));
            Assert.Equal(3, form.Count(Root + "/my:SecOpportunitiesLoses/my:FieldsOpportunitiesLose"));
            Assert.Equal("Late delivery", form.Value(Root + "/my:SecServiceSummary/my:FieldsServiceSummary/my:ServiceTitle"));
            Assert.Equal(3, form.Count(Root + "/my:SecServiceSummaryClosed/my:FieldsServiceSummaryClosed"));
            Assert.Equal(3, form.Count(Root + "/my:SecActivitySummary/my:FieldsActivitySummary"));
        }

        [Fact]
        public void SeveralMatchesOpenThePickerAndShowThePickedCustomer()
        {
            XmlForm form = Connected();
            form.Change(Root + "/my:txtAccountName", "beta");
            using (Dialogs dialogs = new Dialogs(Dialogs.Pick("Beta Tools")))
            {
                form.Click("btnSearch", null);
                Assert.Single(dialogs.Seen);
                // The picker's text is checked only in parts. It must start with the title and
                // Beta Foods, and list Beta Tools between bars.
                Assert.StartsWith("Multiple Customers Found|Beta Foods|", dialogs.Seen[0]);
                Assert.Contains("|Beta Tools|", dialogs.Seen[0]);
            }
            Assert.Equal("Beta Tools", form.Value(Root + "/my:SecGeneralProfile/my:GPFields/my:GPName"));
            Assert.Equal(Records.BetaTools, form.Value(Variables + "/my:CustomerAccountID"));
        }

        [Fact]
        public void CancellingThePickerShowsNoCustomer()
        {
            XmlForm form = Connected();
            form.Change(Root + "/my:txtAccountName", "beta");
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("Cancel")))
                form.Click("btnSearch", null);
            // A cancelled picker leaves the form unfilled and the profile empty.
            Assert.Equal("false", form.Attribute(Root, "fFormFilled"));
            Assert.Equal("", form.Value(Root + "/my:SecGeneralProfile/my:GPFields/my:GPName"));
        }

        [Fact]
        public void NoMatchAmongActiveCustomersShowsItsMessage()
        {
            XmlForm form = Connected();
            // This name is expected to match no active customer, so the not-found message is shown
            // instead of the picker.
            form.Change(Root + "/my:txtAccountName", "alpha old");
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click("btnSearch", null);
                Assert.Equal(new[] { Host.Message("NoRecordFound") }, dialogs.Seen);
            }
            Assert.Equal("false", form.Attribute(Root, "fFormFilled"));
        }

        [Fact]
        public void SearchingAFilledFormAsksFirst()
        {
            XmlForm form = Found("alpha");
            form.Change(Root + "/my:txtAccountName", "beta foods");
            // Cancel at the FormFilledAlready question keeps the first customer on show. The
            // second click, answered with OK, replaces it with Beta Foods and clears the quote and
            // opportunity rows.
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("Cancel")))
            {
                form.Click("btnSearch", null);
                Assert.Equal(new[] { Host.Message("FormFilledAlready") }, dialogs.Seen);
            }
            Assert.Equal("Alpha Books", form.Value(Root + "/my:SecGeneralProfile/my:GPFields/my:GPName"));
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
                form.Click("btnSearch", null);
            Assert.Equal("Beta Foods", form.Value(Root + "/my:SecGeneralProfile/my:GPFields/my:GPName"));
            Assert.Equal("", form.Value(Root + "/my:SectionQuote/my:FieldsQuote/my:QuoteNumber"));
            Assert.Equal("", form.Value(Root + "/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:Topic"));
        }

        /// <summary>
        /// The button names are used exactly as the form registers them. With a count of 2 only two
        /// rows are listed, the first being the newest. For wins, a count of 20 lists all seven,
        /// more than the default five.
        /// </summary>
        [Theory]
        [InlineData("btnShowRecentWins", "NoOfWins", "my:SecOpportunitiesWon/my:FieldsOpportunitiesWon/my:WonTopic", "Won 7")]
        [InlineData("btnShoeRecentLoses", "NoOfLoses", "my:SecOpportunitiesLoses/my:FieldsOpportunitiesLose/my:TopicLose", "Lost 3")]
        [InlineData("btnShowActivities", "ActivitiesCount", "my:SecActivitySummary/my:FieldsActivitySummary/my:ActivitySubject", "Call 3")]
        [InlineData("btnSearchClosedServices", "ClosedServiceCount", "my:SecServiceSummaryClosed/my:FieldsServiceSummaryClosed/my:ServiceClosedTitle", "Old case 3")]
        public void AValidCountListsThatManyOfTheNewestRecords(string button, string count, string field, string newest)
        {
            XmlForm form = Found("alpha");
            form.Change(Variables + "/my:" + count, "2");
            form.Click(button, null);
            Assert.Equal(2, form.Count(Root + "/" + field));
            Assert.Equal(newest, form.Value(Root + "/" + field));
            if (button == "btnShowRecentWins")
            {
                form.Change(Variables + "/my:" + count, "20");
                form.Click(button, null);
                Assert.Equal(7, form.Count(Root + "/" + field));
            }
        }

        /// <summary>
        /// A count that is not a number, or 21 (one above the 20 accepted above), shows the message
        /// and leaves the five default win rows unchanged.
        /// </summary>
        [Theory]
        [InlineData("abc")]
        [InlineData("21")]
        public void AnInvalidCountShowsItsMessage(string count)
        {
            XmlForm form = Found("alpha");
            form.Change(Variables + "/my:NoOfWins", count);
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click("btnShowRecentWins", null);
                Assert.Equal(new[] { Host.Message("EnteredCountIsInvalid") }, dialogs.Seen);
            }
            Assert.Equal(5, form.Count(Root + "/my:SecOpportunitiesWon/my:FieldsOpportunitiesWon"));
        }

        /// <summary>
        /// The record's id is expected in braces inside the web client's edit page address for its
        /// entity.
        /// </summary>
        [Theory]
        [InlineData("btnViewQuote", "my:SectionQuote/my:FieldsQuote", "/sfa/quotes/edit.aspx?id={" + Records.Quote + "}")]
        [InlineData("btnViewActiveServices", "my:SecServiceSummary/my:FieldsServiceSummary", "/cs/cases/edit.aspx?id={" + Records.Case + "}")]
        [InlineData("btnViewActiveOpportunities", "my:SectionOpportunitiesActive/my:FieldsActiveOpportunities", "/sfa/opps/edit.aspx?id={" + Records.Opportunity + "}")]
        [InlineData("btnViewActivitiesSummary", "my:SecActivitySummary/my:FieldsActivitySummary", "/activities/phonecall/edit.aspx?id={a2000000-0000-0000-0000-000000000003}")]
        public void AViewButtonOpensTheRowsRecordInTheBrowser(string button, string row, string page)
        {
            // The fake browser is put on the PATH before the form is opened, so the launch finds
            // it.
            string opened = Browser();
            XmlForm form = Found("alpha");
            // The row XPath becomes the click's source, telling the button which row's record to
            // open.
            form.Click(button, Root + "/" + row + "[1]");
            // The browser is started as a separate process, so the test polls for its file for up
            // to about five seconds, 100 tries of 50 ms.
            for (int i = 0; i < 100 && !File.Exists(opened); i++)
                Thread.Sleep(50);
            Thread.Sleep(100);
            // Trim drops the newline that echo writes after the address.
            Assert.Equal("http://testserver" + page, File.ReadAllText(opened).Trim());
        }

        [Theory]
        [InlineData("btnAddService", "btnViewActiveServices", "my:SecServiceSummary/my:FieldsServiceSummary")]
        [InlineData("btnAddActivity", "btnViewActivitiesSummary", "my:SecActivitySummary/my:FieldsActivitySummary")]
        public void AViewButtonOnANewRowShowsItsMessage(string add, string view, string rows)
        {
            // The add button appends a row that has no CRM record yet. The view click below
            // targets that last row and expects a message rather than a browser launch.
            XmlForm form = Found("alpha");
            form.Click(add, null);
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click(view, Root + "/" + rows + "[last()]");
                Assert.Equal(new[] { Host.Message("CanNotLaunchCRMForNewRow") }, dialogs.Seen);
            }
        }

        // A browser of the test's own on the PATH, that writes down the address it was given.
        private static string Browser()
        {
            // A fresh folder per call keeps files from different tests apart.
            string folder = Path.Combine(Path.GetTempPath(), "crmcj-browser-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            string script = Path.Combine(folder, "iexplore");
            // The script writes the address to a temporary file and then renames it. The .opened
            // file therefore appears only once its content is complete, which the polling test
            // relies on.
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.opened\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            // The folder is put first with a colon separator, so this iexplore is found before any
            // other of that name.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + Environment.GetEnvironmentVariable("PATH"));
            // The script writes beside its own path, $0, so the address file is expected here.
            return script + ".opened";
        }
    }
}
