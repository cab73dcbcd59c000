// The CRM records the tests write for the CRM stand-in: three customers, two of them named alike.
using System.Linq;

namespace CRMCustomerJournal.Tests
{
    /// <summary>
    /// Builds the text of testserver.xml: a crm element holding picklist option lists, units,
    /// products and the records around four accounts. The constants hold the ids the tests look up.
    /// </summary>
    internal static class Records
    {
        /// <summary>
        /// Ids of records the tests name. SecondLine is the second product line of
        /// SecondOpportunity, and Product is the lamp product.
        /// </summary>
        public const string Alpha = "a1000000-0000-0000-0000-000000000001";
        public const string BetaFoods = "b1000000-0000-0000-0000-000000000001";
        public const string BetaTools = "b2000000-0000-0000-0000-000000000001";
        public const string Quote = "c1000000-0000-0000-0000-000000000001";
        public const string Case = "d1000000-0000-0000-0000-000000000001";
        public const string Opportunity = "e1000000-0000-0000-0000-000000000001";
        public const string SecondOpportunity = "e1000000-0000-0000-0000-000000000002";
        public const string SecondLine = "c7000000-0000-0000-0000-000000000003";
        public const string Product = "f1000000-0000-0000-0000-000000000001";

        private static string Lookup(string attribute, string id, string name)
        {
            // The id is the element's text and name its display text. Both go in unescaped, so
            // neither may hold XML markup characters.
            return "<" + attribute + " type=\"Lookup\" name=\"" + name + "\">" + id + "</" + attribute + ">";
        }

        private static string Picklist(string attribute, string value, string name)
        {
            // Same shape as Lookup with type Picklist: the stored value as text and its label in
            // name.
            return "<" + attribute + " type=\"Picklist\" name=\"" + name + "\">" + value + "</" + attribute + ">";
        }

        private static string Account(string id, string name, string state)
        {
            // The account number is "N-" followed by the name's length, so an 11-character name
            // gives N-11. Every account gets statecode 0 labelled with the given state, and
            // creditonhold false labelled No.
            return "<account><accountid>" + id + "</accountid><name>" + name + "</name><accountnumber>N-" + name.Length + "</accountnumber>"
                + Picklist("statecode", "0", state) + Picklist("creditonhold", "false", "No") + "</account>";
        }

        // Won, lost or open opportunities of Alpha Books, created on day 1, 2, 3 ... of 2025; the 7th closed on a date.
        private static string Opportunities(string state, int count)
        {
            // For each i from 1 to count, the id's first block is "e", the state's length, "0000"
            // and i in two digits. Won 2 gives e3000002 and Lost 1 gives e4000001, which keeps won
            // and lost ids apart. actualvalue is 100 times i.
            return string.Concat(Enumerable.Range(1, count).Select(delegate(int i)
            {
                // statecode and statuscode are both 1 for won and lost alike, so only the label in
                // name tells them apart; only i equal to 7 gets an actualclosedate.
                return "<opportunity><opportunityid>e" + state.Length + "0000" + i.ToString("00") + "-0000-0000-0000-000000000000</opportunityid>"
                    + "<name>" + state + " " + i + "</name>" + Lookup("customerid", Alpha, "Alpha Books") + Picklist("statecode", "1", state)
                    + Picklist("statuscode", "1", state) + "<actualvalue type=\"Double\">" + (100 * i) + "</actualvalue>"
                    + (i == 7 ? "<actualclosedate type=\"Date\">2025-02-07</actualclosedate>" : "")
                    + "<createdon type=\"DateTime\">2025-01-" + i.ToString("00") + "</createdon></opportunity>";
            }));
        }

        // Activities and resolved cases of Alpha Books.
        private static string History(int count)
        {
            // For each i, one phone-call activity and one resolved incident, both for the Alpha
            // account and created on day i. The ids and dates end in the single digit i, so count
            // must stay under 10 to keep them well formed.
            return string.Concat(Enumerable.Range(1, count).Select(delegate(int i)
            {
                return "<activity><activityid>a2000000-0000-0000-0000-00000000000" + i + "</activityid><activitytypecode>phonecall</activitytypecode>"
                    + "<subject>Call " + i + "</subject>" + Lookup("regardingobjectid", Alpha, "Alpha Books")
                    + "<createdon type=\"DateTime\">2026-01-0" + i + "</createdon></activity>"
                    + "<incident><incidentid>d2000000-0000-0000-0000-00000000000" + i + "</incidentid><title>Old case " + i + "</title>"
                    + Lookup("customerid", Alpha, "Alpha Books") + Picklist("statecode", "1", "Resolved")
                    + "<createdon type=\"DateTime\">2026-01-0" + i + "</createdon></incident>";
            }));
        }

        /// <summary>
        /// Four accounts: Alpha, an inactive account whose name begins like Alpha's, and two active
        /// accounts with the Beta ids whose names share their first word.
        /// </summary>
        public static string Demo()
        {
            // Replace slips the primary contact lookup into Alpha's account before its closing
            // tag. Products carry a default unit lookup, the lamp Each and the paper Box.
            // Opportunity has one line of quantity 2, SecondOpportunity has lines of quantity 1
            // and 3, and the BetaFoods opportunity has none. Alpha also gets one annotation, one
            // active case, an order, an invoice and a quote with one line, ahead of the won, lost
            // and history records.
            return "<crm>"
                + "<picklist entity=\"account\" attribute=\"accountcategorycode\"><option value=\"1\">Preferred Customer</option></picklist>"
                + "<picklist entity=\"account\" attribute=\"creditonhold\"><option value=\"true\">Yes</option><option value=\"false\">No</option></picklist>"
                + "<picklist entity=\"account\" attribute=\"paymenttermscode\"><option value=\"1\">Net 30</option></picklist>"
                + "<picklist entity=\"incident\" attribute=\"casetypecode\"><option value=\"1\">Question</option></picklist>"
                + "<picklist entity=\"incident\" attribute=\"prioritycode\"><option value=\"1\">High</option><option value=\"3\">Low</option></picklist>"
                + "<picklist entity=\"incident\" attribute=\"customersatisfactioncode\"><option value=\"4\">Satisfied</option></picklist>"
                + "<picklist entity=\"incident\" attribute=\"statuscode\"><option value=\"1\">In Progress</option></picklist>"
                + "<picklist entity=\"activity\" attribute=\"prioritycode\"><option value=\"1\">Normal</option></picklist>"
                + "<systemuser><systemuserid>90000000-0000-0000-0000-000000000001</systemuserid><fullname>Megan Bowen</fullname></systemuser>"
                + "<uom><uomid>91000000-0000-0000-0000-000000000001</uomid><name>Each</name></uom>"
                + "<uom><uomid>92000000-0000-0000-0000-000000000001</uomid><name>Box</name></uom>"
                + "<product><productid>" + Product + "</productid><name>Desk Lamp</name>" + Lookup("defaultuomid", "91000000-0000-0000-0000-000000000001", "Each") + "</product>"
                + "<product><productid>f2000000-0000-0000-0000-000000000001</productid><name>Copy Paper</name>" + Lookup("defaultuomid", "92000000-0000-0000-0000-000000000001", "Box") + "</product>"
                + Account(Alpha, "Alpha Books", "Active").Replace("</account>", Lookup("primarycontactid", "c2000000-0000-0000-0000-000000000001", "Ann Lee") + "</account>")
                + Account("a9000000-0000-0000-0000-000000000001", "Alpha Old", "Inactive")
                + Account(BetaFoods, "Beta Foods", "Active") + Account(BetaTools, "Beta Tools", "Active")
                + "<contact><contactid>c2000000-0000-0000-0000-000000000001</contactid><fullname>Ann Lee</fullname></contact>"
                + "<contact><contactid>c2000000-0000-0000-0000-000000000002</contactid><fullname>Bob Other</fullname></contact>"
                + "<annotation><annotationid>c3000000-0000-0000-0000-000000000001</annotationid>" + Lookup("objectid", Alpha, "")
                + "<notetext>Talked about books</notetext></annotation>"
                + "<salesorder><salesorderid>c4000000-0000-0000-0000-000000000001</salesorderid><ordernumber>ORD-1</ordernumber>"
                + Lookup("customerid", Alpha, "Alpha Books") + Picklist("statecode", "0", "Active") + "</salesorder>"
                + "<invoice><invoiceid>c5000000-0000-0000-0000-000000000001</invoiceid><invoicenumber>INV-1</invoicenumber>"
                + Lookup("customerid", Alpha, "Alpha Books") + Picklist("statecode", "0", "Active") + "</invoice>"
                + "<quote><quoteid>" + Quote + "</quoteid><quotenumber>QUO-1</quotenumber>"
                + Lookup("customerid", Alpha, "Alpha Books") + Picklist("statecode", "1", "Active") + "</quote>"
                + "<quotedetail><quotedetailid>c6000000-0000-0000-0000-000000000001</quotedetailid>" + Lookup("quoteid", Quote, "")
                + Lookup("productid", Product, "Desk Lamp") + "<quantity>3</quantity></quotedetail>"
                + "<opportunity><opportunityid>" + Opportunity + "</opportunityid><name>Reading room</name>"
                + Lookup("customerid", Alpha, "Alpha Books") + Picklist("statecode", "0", "Open") + "</opportunity>"
                + "<opportunityproduct><opportunityproductid>c7000000-0000-0000-0000-000000000001</opportunityproductid>"
                + Lookup("opportunityid", Opportunity, "") + Lookup("productid", Product, "Desk Lamp") + "<quantity>2</quantity>"
                + Lookup("uomid", "91000000-0000-0000-0000-000000000001", "Each") + "</opportunityproduct>"
                + "<opportunity><opportunityid>" + SecondOpportunity + "</opportunityid><name>Study room</name>"
                + Lookup("customerid", Alpha, "Alpha Books") + Picklist("statecode", "0", "Open") + "</opportunity>"
                + "<opportunityproduct><opportunityproductid>c7000000-0000-0000-0000-000000000002</opportunityproductid>"
                + Lookup("opportunityid", SecondOpportunity, "") + Lookup("productid", Product, "Desk Lamp") + "<quantity>1</quantity>"
                + Lookup("uomid", "91000000-0000-0000-0000-000000000001", "Each") + "</opportunityproduct>"
                + "<opportunityproduct><opportunityproductid>" + SecondLine + "</opportunityproductid>"
                + Lookup("opportunityid", SecondOpportunity, "") + Lookup("productid", Product, "Desk Lamp") + "<quantity>3</quantity>"
                + Lookup("uomid", "91000000-0000-0000-0000-000000000001", "Each") + "</opportunityproduct>"
                + "<opportunity><opportunityid>e1000000-0000-0000-0000-000000000003</opportunityid><name>Bare room</name>"
                + Lookup("customerid", BetaFoods, "Beta Foods") + Picklist("statecode", "0", "Open") + "</opportunity>"
                + "<quote><quoteid>c1000000-0000-0000-0000-000000000002</quoteid><quotenumber>QUO-2</quotenumber>"
                + Lookup("customerid", BetaFoods, "Beta Foods") + Picklist("statecode", "1", "Active") + "</quote>"
                + Opportunities("Won", 7) + Opportunities("Lost", 3)
                + "<incident><incidentid>" + Case + "</incidentid><title>Late delivery</title>" + Lookup("customerid", Alpha, "Alpha Books")
                + Picklist("prioritycode", "1", "High") + Picklist("statecode", "0", "Active") + "</incident>"
                + History(3)
                + "</crm>";
        }
    }
}
