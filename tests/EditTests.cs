// Editing the customer, committing the changes, adding a case, an activity or a product line;
// and the commit's branches.
using System;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Office.InfoPath;
using Xunit;

namespace CRMCustomerJournal.Tests
{
    /// <summary>
    /// Each test drives a form through Change, Click and Insert, then checks three things: the
    /// Dirty and OldValue attributes on the form's rows, the texts Dialogs recorded, and the
    /// records file testserver.xml in the current directory, which a commit writes to.
    /// </summary>
    public class EditTests
    {
        /// <summary>
        /// These paths carry no row position, so tests that need a particular row append one, such
        /// as "[1]" or "[2]".
        /// </summary>
        private const string Root = "/my:myFields";
        private const string Variables = "/my:myFields/my:FormVariables";
        private const string Profile = "/my:myFields/my:SecGeneralProfile/my:GPFields";
        private const string Product = "/my:myFields/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:SubSectionProducts/my:FieldsProduct";

        /// <summary>
        /// Reloads the file on every call so it reads what the last commit wrote. The id element is
        /// the entity name plus "id", so "account" matches accountid. Single throws unless exactly
        /// one record of that entity has the id.
        /// </summary>
        private static XElement Record(string entity, string id)
        {
            return XDocument.Load("testserver.xml").Root.Elements(entity).Single(delegate(XElement record)
            {
                return record.Element(entity + "id").Value == id;
            });
        }

        /// <summary>
        /// Each pair names a list and one of its fields, and the test works on the list's first
        /// row. Dirty must read "false" right after CrmTests.Found returns and "true" after a
        /// single change. Every field gets the same value "7", text or number.
        /// </summary>
        [Theory]
        [InlineData("my:SecGeneralProfile/my:GPFields", "my:MainPhone")]
        [InlineData("my:SecPrimaryContact/my:PrimaryContactFields", "my:Email")]
        [InlineData("my:SectionOpportunitiesActive/my:FieldsActiveOpportunities", "my:EstimatedRevenue")]
        [InlineData("my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:SubSectionProducts/my:FieldsProduct", "my:ProductQuantity")]
        [InlineData("my:SecServiceSummary/my:FieldsServiceSummary", "my:Priority")]
        [InlineData("my:SecActivitySummary/my:FieldsActivitySummary", "my:ActivitySubject")]
        [InlineData("my:SecActivitySummary/my:FieldsActivitySummary", "my:Regarding")]
        public void AChangeMarksItsRowDirty(string row, string field)
        {
            XmlForm form = CrmTests.Found("alpha");
            string path = Root + "/" + row + "[1]";
            Assert.Equal("false", form.Attribute(path, "Dirty"));
            form.Change(path + "/" + field, "7");
            Assert.Equal("true", form.Attribute(path, "Dirty"));
        }

        /// <summary>
        /// In Records.Demo the paper product's default unit lookup is labelled Box, so choosing it
        /// fills Unit with Box. Clearing the name must clear Unit again rather than keep the old
        /// unit.
        /// </summary>
        [Fact]
        public void ChoosingAProductFillsItsUnit()
        {
            XmlForm form = CrmTests.Found("alpha");
            form.Change(Product + "/my:ProductName", "Copy Paper");
            Assert.Equal("Box", form.Value(Product + "/my:Unit"));
            form.Change(Product + "/my:ProductName", "");
            Assert.Equal("", form.Value(Product + "/my:Unit"));
        }

        /// <summary>
        /// Changes one profile field and fills all three meeting fields plus the current notes. A
        /// commit then has a dirty row to write and a complete set of meeting-note fields;
        /// MeetingNotesWithoutTheirFieldsShowTheirMessage clears one of them.
        /// </summary>
        private static XmlForm Changed()
        {
            XmlForm form = CrmTests.Found("alpha");
            form.Change(Profile + "/my:MainPhone", "555-1234");
            form.Change(Variables + "/my:MeetingSubject", "Autumn order");
            form.Change(Variables + "/my:Attendees", "Ann Lee");
            form.Change(Variables + "/my:MeetingVenue", "Seattle");
            form.Change(Root + "/my:SecCurrentMeetingNotes/my:ChildrenCurrentMeetingNotes/my:CMNotes", "Wants more shelves");
            return form;
        }

        [Fact]
        public void YesWritesTheChangesAndTheMeetingNotesToCrm()
        {
            XmlForm form = Changed();
            // Answers go to dialogs in the order they open: Yes to the confirmation that lists the
            // changes, OK to the success message.
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("Yes"), Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                Assert.Equal(2, dialogs.Seen.Count);
                // Dialogs joins every list cell with "|", so the row reads section, CRM attribute,
                // old value and new value. The old value is empty because the Alpha account in
                // Records.Demo has no telephone1 element.
                Assert.Contains("|General Profile|telephone1||555-1234", dialogs.Seen[0]);
                Assert.Equal(Host.Message("DataCommitedToAx") + ".", dialogs.Seen[1]);
            }
            Assert.Equal("555-1234", Record("account", Records.Alpha).Element("telephone1").Value);
            // Records.Demo holds one annotation, so the note this commit created is the last
            // annotation element in the file.
            XElement note = XDocument.Load("testserver.xml").Root.Elements("annotation").Last();
            Assert.Equal(Records.Alpha, note.Element("objectid").Value);
            Assert.Equal("Autumn order", note.Element("subject").Value);
            Assert.Contains("Wants more shelves", note.Element("notetext").Value);
            // A saved field takes its new value as OldValue, and its row is no longer Dirty.
            Assert.Equal("555-1234", form.Attribute(Profile + "/my:MainPhone", "OldValue"));
            Assert.Equal("false", form.Attribute(Profile, "Dirty"));
        }

        [Fact]
        public void NoWritesNothing()
        {
            XmlForm form = Changed();
            // The whole file is compared as text, so any write that changes its text fails the
            // test.
            string before = File.ReadAllText("testserver.xml");
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("No")))
            {
                form.Click("btnCommit", null);
                // Only the confirmation appears; answering No ends the commit with no further
                // message.
                Assert.Single(dialogs.Seen);
            }
            Assert.Equal(before, File.ReadAllText("testserver.xml"));
        }

        [Fact]
        public void AnAddedCaseAndActivityAreCreatedAndShownByANewSearch()
        {
            XmlForm form = CrmTests.Found("alpha");
            string cases = Root + "/my:SecServiceSummary/my:FieldsServiceSummary";
            string activities = Root + "/my:SecActivitySummary/my:FieldsActivitySummary";
            // One case row is already shown, so the added case becomes row 2. It starts with RowID
            // "new", the account's id as MandatoryFK and the status In Progress.
            form.Click("btnAddService", null);
            Assert.Equal("new", form.Value(cases + "[2]/my:RowID"));
            Assert.Equal(Records.Alpha, form.Value(cases + "[2]/my:MandatoryFK"));
            Assert.Equal("In Progress", form.Value(cases + "[2]/my:ServiceStatus"));
            form.Change(cases + "[2]/my:ServiceTitle", "Broken lamp");
            // History(3) gives the Alpha account three activities, so the added activity becomes
            // row 4, dated today in the test's short date format.
            form.Click("btnAddActivity", null);
            Assert.Equal(DateTime.Now.ToShortDateString(), form.Value(activities + "[4]/my:ActivityDate"));
            form.Change(activities + "[4]/my:ActivityType", "task");
            form.Change(activities + "[4]/my:ActivitySubject", "Send the catalogue");
            // A product change joins the same commit; after the new search, Unit still reads Box.
            form.Change(Product + "/my:ProductName", "Copy Paper");
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("Yes"), Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                // Both new rows show up in the confirmation's list, each title as a cell between
                // "|" marks.
                Assert.Contains("|Broken lamp|", dialogs.Seen[0]);
                Assert.Contains("|Send the catalogue|", dialogs.Seen[0]);
                Assert.Equal(Host.Message("DataCommitedToAx") + ".", dialogs.Seen[1]);
            }

            // After a new search the new case is row 1 and its RowID is a real incident id. Record
            // looks that id up in the file to check the case's customer.
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
                form.Click("btnSearch", null);
            Assert.Equal("Broken lamp", form.Value(cases + "[1]/my:ServiceTitle"));
            Assert.Equal("In Progress", form.Value(cases + "[1]/my:ServiceStatus"));
            string caseId = form.Value(cases + "[1]/my:RowID");
            Assert.Equal(Records.Alpha, Record("incident", caseId).Element("customerid").Value);
            Assert.Equal("Send the catalogue", form.Value(activities + "[1]/my:ActivitySubject"));
            Assert.NotEqual("new", form.Value(activities + "[1]/my:RowID"));
            Assert.Equal("Alpha Books", form.Value(activities + "[1]/my:Regarding"));
            Assert.Equal("Box", form.Value(Product + "/my:Unit"));
        }

        [Fact]
        public void AnInsertedProductLineIsCreatedUnderItsOpportunity()
        {
            XmlForm form = CrmTests.Found("alpha");
            // Inserts a second line after the first line of the first opportunity's product list.
            form.Insert(Product + "[1]");
            form.Change(Product + "[2]/my:ProductName", "Copy Paper");
            form.Change(Product + "[2]/my:ProductQuantity", "4");
            // Only OK is queued, and Seen must equal the single success message. A commit holding
            // this new line and no other change therefore shows no confirmation list.
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                Assert.Equal(new[] { Host.Message("DataCommitedToAx") + "." }, dialogs.Seen);
            }
            // The values are joined with "|" so one assertion checks name, quantity and the unit
            // filled from the product's default.
            Assert.Equal("Copy Paper|4|Box", form.Value(Product + "[2]/my:ProductName") + "|" + form.Value(Product + "[2]/my:ProductQuantity") + "|" + form.Value(Product + "[2]/my:Unit"));

            // The same check after a new search shows the line came back from the file under its
            // opportunity, still in position 2.
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
                form.Click("btnSearch", null);
            Assert.Equal("Copy Paper|4|Box", form.Value(Product + "[2]/my:ProductName") + "|" + form.Value(Product + "[2]/my:ProductQuantity") + "|" + form.Value(Product + "[2]/my:Unit"));
        }

        [Fact]
        public void RowsCrmRefusesKeepTheirChangesWhileTheOthersAreSaved()
        {
            XmlForm form = CrmTests.Found("alpha");
            string opportunities = Root + "/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities";
            // The RowIDs written here match no record in Records.Demo, so CRM refuses the profile
            // update and the first opportunity's update. The second opportunity keeps its real id.
            form.Change(Profile + "/my:RowID", "a8000000-0000-0000-0000-000000000001");
            form.Change(Profile + "/my:MainPhone", "555-1234");
            form.Change(opportunities + "[1]/my:RowID", "e8000000-0000-0000-0000-000000000001");
            form.Change(opportunities + "[1]/my:EstimatedRevenue", "700");
            form.Change(opportunities + "[2]/my:EstimatedRevenue", "900");
            // One Yes for the confirmation and three OKs for the dialogs that follow. A dialog
            // beyond the queue is closed, but it is still recorded.
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("Yes"), Dialogs.Click("OK"), Dialogs.Click("OK"), Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                // When any row fails, the final message is DataCommitedToAx followed directly by
                // CommitError, with no period between them.
                Assert.Equal(Host.Message("DataCommitedToAx") + Host.Message("CommitError"), dialogs.Seen.Last());
            }
            Assert.Equal("900", Record("opportunity", Records.SecondOpportunity).Element("estimatedvalue").Value);
            // Refused rows stay Dirty and keep an empty OldValue. Host.Attribute returns an empty
            // string when the attribute is absent, so empty also covers a missing OldValue.
            Assert.Equal("true|", form.Attribute(Profile, "Dirty") + "|" + form.Attribute(Profile + "/my:MainPhone", "OldValue"));
            Assert.Equal("true|", form.Attribute(opportunities + "[1]", "Dirty") + "|" + form.Attribute(opportunities + "[1]/my:EstimatedRevenue", "OldValue"));
        }

        [Fact]
        public void ALineCrmRefusesKeepsItsChangeWhileTheNextLineIsSaved()
        {
            XmlForm form = CrmTests.Found("alpha");
            string lines = Root + "/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities[2]/my:SubSectionProducts/my:FieldsProduct";
            form.Change(lines + "[1]/my:RowID", "c8000000-0000-0000-0000-000000000001");
            form.Change(lines + "[1]/my:ProductQuantity", "5");
            form.Change(lines + "[2]/my:ProductQuantity", "6");
            // No Yes is queued, so a commit of product-line changes alone opens no confirmation;
            // the OKs answer the dialogs that follow.
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK"), Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                Assert.Equal(Host.Message("DataCommitedToAx") + Host.Message("CommitError"), dialogs.Seen.Last());
            }
            Assert.Equal("6", Record("opportunityproduct", Records.SecondLine).Element("quantity").Value);
            // OldValue still reads 1, the quantity loaded from the file, because only a saved
            // change replaces it.
            Assert.Equal("true|1", form.Attribute(lines + "[1]", "Dirty") + "|" + form.Attribute(lines + "[1]/my:ProductQuantity", "OldValue"));
        }

        [Fact]
        public void CommittingOfflineShowsItsMessage()
        {
            // Host.Open sets no server and leaves LoggedOn false, so the commit stops with
            // FormOffLine as its only dialog.
            XmlForm form = Host.Open();
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                Assert.Equal(new[] { Host.Message("FormOffLine") }, dialogs.Seen);
            }
        }

        [Fact]
        public void CommittingWithoutACustomerShowsItsMessage()
        {
            // Unlike Host.Open, this form comes from CrmTests.Connected, so the commit gets past
            // the offline check and stops at FormNotPopulated.
            XmlForm form = CrmTests.Connected();
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                Assert.Equal(new[] { Host.Message("FormNotPopulated") }, dialogs.Seen);
            }
        }

        [Fact]
        public void MeetingNotesWithoutTheirFieldsShowTheirMessage()
        {
            XmlForm form = Changed();
            // Clearing only the venue is enough. The commit shows NotesFieldsMissing alone and
            // leaves the file's text untouched, so this check runs before any confirmation or
            // write.
            form.Change(Variables + "/my:MeetingVenue", "");
            string before = File.ReadAllText("testserver.xml");
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                Assert.Equal(new[] { Host.Message("NotesFieldsMissing") }, dialogs.Seen);
            }
            Assert.Equal(before, File.ReadAllText("testserver.xml"));
        }

        [Fact]
        public void NothingChangedShowsItsMessage()
        {
            // With no change made, the commit shows NochangesInForm and nothing else.
            XmlForm form = CrmTests.Found("alpha");
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                Assert.Equal(new[] { Host.Message("NochangesInForm") }, dialogs.Seen);
            }
        }

        [Fact]
        public void AnUpdateThatCrmRefusesShowsTheSectionsError()
        {
            XmlForm form = CrmTests.Found("alpha");
            // The same refused-RowID setup as above, with the profile as the only change.
            form.Change(Profile + "/my:RowID", "a8000000-0000-0000-0000-000000000001");
            form.Change(Profile + "/my:MainPhone", "555-1234");
            using (Dialogs dialogs = new Dialogs(Dialogs.Click("Yes"), Dialogs.Click("OK")))
            {
                form.Click("btnCommit", null);
                Assert.Equal(2, dialogs.Seen.Count);
                // The section's error dialog names the section on its own line, before the
                // resource text.
                Assert.Equal("Error in Section: General Profile\n" + Host.Message("updateCommitError"), dialogs.Seen[1]);
            }
            // The ?. is needed because the Alpha account in Records.Demo has no telephone1
            // element. After a refused update Element returns null, and the comparison is made
            // with null.
            Assert.NotEqual("555-1234", Record("account", Records.Alpha).Element("telephone1")?.Value);
        }
    }
}
