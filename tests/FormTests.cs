// Opening the form, showing and hiding sections, adding rows to the lists.
using System;
using System.IO;
using System.Xml;
using Microsoft.Office.InfoPath;
using Xunit;

namespace CRMCustomerJournal.Tests
{
    /// <summary>
    /// Each test opens the form with Host.Open and calls Host.Server nowhere, so no records file is
    /// involved; the checks read fields and attributes after opening or clicking.
    /// </summary>
    public class FormTests
    {
        private const string Variables = "/my:myFields/my:FormVariables";

        [Fact]
        public void OpeningTheFormSetsTodayAndIsOffline()
        {
            XmlForm form = Host.Open();
            // The expected date is built with ToShortDateString in the test's own culture, so the
            // form's default date must match that format.
            Assert.Equal(DateTime.Now.ToShortDateString(), form.Value(Variables + "/my:Date"));
            Assert.Equal("false", form.Attribute(Variables, "LoggedOn"));
            Assert.Equal("Connect To CRM", form.Attribute(Variables + "/my:ButtonLogin", "ButtonCaption"));
        }

        [Fact]
        public void OpeningAFormSavedFilledRestoresItsListsAndGoesOffline()
        {
            // Builds a form as if saved after use: filled, logged on, captioned Work Offline,
            // dated, and holding one unit-list entry. It is then written to a temp file for
            // Host.Open to load.
            XmlDocument saved = new XmlDocument();
            saved.Load(Host.Template);
            string my = saved.DocumentElement.NamespaceURI;
            // Attributes go in the my namespace because Host.Attribute reads an attribute in its
            // node's own namespace; one set without a namespace would read back as empty.
            saved.DocumentElement.SetAttribute("fFormFilled", my, "true");
            XmlNamespaceManager ns = new XmlNamespaceManager(saved.NameTable);
            ns.AddNamespace("my", my);
            ((XmlElement)saved.SelectSingleNode("//my:FormVariables", ns)).SetAttribute("LoggedOn", my, "true");
            ((XmlElement)saved.SelectSingleNode("//my:ButtonLogin", ns)).SetAttribute("ButtonCaption", my, "Work Offline");
            // Only this date is expected to survive the reopen. The login state and caption set
            // here must come back reset to offline.
            saved.SelectSingleNode("//my:FormVariables/my:Date", ns).InnerText = "1/2/2003";
            // The first Values entry of UnitCombo maps a product name, in Value, to the unit shown
            // for it, in LookupDisplayString.
            XmlElement unit = (XmlElement)saved.SelectSingleNode("//my:UnitCombo/my:Values", ns);
            unit.SetAttribute("Value", my, "Widget");
            unit.SetAttribute("Name", my, "uom-1");
            unit.SetAttribute("LookupDisplayString", my, "Box");
            // GetTempFileName creates an empty file, which Save then overwrites.
            string path = Path.GetTempFileName();
            saved.Save(path);

            XmlForm form = Host.Open(path);
            Assert.Equal("1/2/2003", form.Value(Variables + "/my:Date"));
            Assert.Equal("false", form.Attribute(Variables, "LoggedOn"));
            Assert.Equal("Connect To CRM", form.Attribute(Variables + "/my:ButtonLogin", "ButtonCaption"));
            // the restored unit list gives a chosen product its unit
            string product = "/my:myFields/my:SectionOpportunitiesActive/my:FieldsActiveOpportunities/my:SubSectionProducts/my:FieldsProduct";
            // No server is set here, so Box can only come from the restored unit-list entry.
            form.Change(product + "/my:ProductName", "Widget");
            Assert.Equal("Box", form.Value(product + "/my:Unit"));
        }

        [Theory]
        [InlineData("btnCustomerDetails", "ToggleSectionCustomerDetails", "Customer Details")]
        [InlineData("btnOrderDetails", "ToggleSectionOrders", "Orders")]
        [InlineData("btnQuotationDetails", "ToggleSectionOpportunities", "Quotations")]
        [InlineData("btnPaymentDetails", "ToggleSectionQuotes", "Payments")]
        [InlineData("btnServiceDetails", "ToggleSectionServiceSummary", "Service Summary")]
        [InlineData("btnNotesMain", "ToggleSectionNotes", "Meeting Notes")]
        [InlineData("btnPrevMeetingNotes", "TogglePreviousMeetingNotes", "Previous Meeting Notes")]
        public void AToggleButtonHidesItsSectionAndShowsItAgain(string button, string toggle, string section)
        {
            // The first click must hide the section and switch the caption to "Show"; the second
            // must restore it with "Hide". The button, toggle node and section text are paired
            // exactly as each InlineData row gives them.
            XmlForm form = Host.Open();
            string node = Variables + "/my:" + toggle;
            form.Click(button, null);
            Assert.Equal("false", form.Attribute(node, "Visible"));
            Assert.Equal("Show " + section, form.Attribute(node, "ButtonCaptionDisplay"));
            form.Click(button, null);
            Assert.Equal("true", form.Attribute(node, "Visible"));
            Assert.Equal("Hide " + section, form.Attribute(node, "ButtonCaptionDisplay"));
        }

        [Fact]
        public void TheEditButtonTogglesItsLabel()
        {
            // Each click flips the label between Read-only and Edit.
            XmlForm form = Host.Open();
            form.Click("btnEdit", null);
            Assert.Equal("Read-only", form.Value(Variables + "/my:EditbuttonLabel"));
            form.Click("btnEdit", null);
            Assert.Equal("Edit", form.Value(Variables + "/my:EditbuttonLabel"));
        }

        [Theory]
        [InlineData("btnOSActiveAdd", "/my:myFields/my:SecQuotationsActive/my:FieldsQuotationsActive")]
        [InlineData("btnRASAdd", "/my:myFields/my:SecRecentActivitySummary/my:FieldsRecentActivity")]
        [InlineData("btnRPSAdd", "/my:myFields/my:SecRecentPaymentSummary/my:FieldsRecentPayment")]
        [InlineData("btnQuotation", "/my:myFields/my:SecActiveQuotations/my:FieldsQuotations")]
        [InlineData("btnQuotLine", "/my:myFields/my:SecActiveQuotations/my:FieldsQuotations[1]/my:SecQuotationLines/my:FieldsQuotationLines")]
        public void AnAddButtonAppendsARowToItsList(string button, string rows)
        {
            // Host.Count counts matches over the whole document, so one click must add exactly one
            // matching row. The last case counts only the lines of the first quotation.
            XmlForm form = Host.Open();
            int before = form.Count(rows);
            form.Click(button, null);
            Assert.Equal(before + 1, form.Count(rows));
        }
    }
}
