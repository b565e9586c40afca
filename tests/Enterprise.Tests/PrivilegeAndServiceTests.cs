/*
 * Checks three groups of application statics: the privilege catalogues, the UIMessengerService
 * event with the failure notice a database call posts through it, and the DeviceInfo and XML
 * escaping helpers. The privilege tests walk each catalogue's dependency chains with
 * AssertChainsHold. The messenger tests subscribe Listen, which records each posted message as one
 * pipe-joined string. Received searches those strings, and both methods lock the list. Each
 * subscription is removed again, in the database test inside finally, so a failing assertion does
 * not leave the handler attached to the static event.
 */
using System.Collections.Generic;
using System.Net;
using System.Xml.Linq;
using MIBENIX.Application_Classes;
using MIBENIX.DB_Manager;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The privilege catalogues of users, teachers and students, whose keys the login code filters loaded
    /// privileges by.
    /// </summary>
    public class PrivilegeTests
    {
        /// <summary>
        /// Walks each entry up its Dependency chain: every key is its entry's ID, every dependency is in the same
        /// catalogue, and DependencyLevel is the number of steps to a root.
        /// </summary>
        private static void AssertChainsHold(Dictionary<string, Privilege> catalogue)
        {
            foreach (KeyValuePair<string, Privilege> entry in catalogue)
            {
                Assert.Equal(entry.Key, entry.Value.ID);

                int steps = 0;
                Privilege step = entry.Value;
                while (step.Dependency != string.Empty)
                {
                    Assert.True(catalogue.ContainsKey(step.Dependency), entry.Key + " depends on missing " + step.Dependency);
                    step = catalogue[step.Dependency];
                    // Stopping once the steps exceed the catalogue size turns a cycle into a
                    // failed assertion instead of an endless loop. An acyclic chain in n entries
                    // takes at most n - 1 steps.
                    Assert.True(++steps <= catalogue.Count, entry.Key + " has a dependency cycle");
                }
                // Example: if a depends on b and b depends on a root c, then a must report
                // DependencyLevel 2.
                Assert.True(steps == entry.Value.DependencyLevel, entry.Key + " is " + steps + " steps from a root, not " + entry.Value.DependencyLevel);
            }
        }

        [Fact]
        public void UserPrivilegeChainsHold()
        {
            AssertChainsHold(UserPrivileges.Privileges);
            Assert.Equal("edit_course_examiners", UserPrivileges.Privileges["edit_course_examiners_details"].Dependency);
            Assert.Equal("view_term_transcript", UserPrivileges.Privileges["view_final_transcript"].Dependency);
            Assert.Equal("view_external_teachers_list", UserPrivileges.Privileges["print_or_export_external_teachers_list"].Dependency);
        }

        [Fact]
        public void TeacherPrivilegeChainsHoldAcrossGroups()
        {
            AssertChainsHold(TeacherPrivileges.Privileges);
            Privilege marks = TeacherPrivileges.Privileges["enter_own_courses_marks"];
            Assert.Equal("Results", marks.PrivilegeGroup);
            // A dependency may sit in another PrivilegeGroup: the marks entry is in Results, while
            // the entry it depends on is in Batches.
            Assert.Equal("Batches", TeacherPrivileges.Privileges[marks.Dependency].PrivilegeGroup);
            Assert.Equal("view_external_teachers_list", TeacherPrivileges.Privileges["print_or_export_external_teachers_list"].Dependency);
        }

        [Fact]
        public void StudentPrivilegesAreAllRoots()
        {
            AssertChainsHold(StudentPrivileges.Privileges);
            // Together with the walk, level 0 for every entry means no student privilege has a
            // dependency.
            foreach (Privilege privilege in StudentPrivileges.Privileges.Values)
                Assert.Equal(0, privilege.DependencyLevel);
        }
    }

    /// <summary>
    /// UIMessengerService, and the database failure notice that every database call sends through it.
    /// </summary>
    public class UIMessengerServiceTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this list starts empty in
        /// every test.
        /// </summary>
        private readonly List<string> received = new List<string>();

        private void Listen(object sender, UIMessengerService.UIMessengerEventArgs e)
        {
            lock (received)
                received.Add((sender == null ? "" : "sender ") + e.Recipient + "|" + e.Subject + "|" + e.Message + "|" + e.Attachment);
        }

        private bool Received(string message)
        {
            lock (received)
                return received.Contains(message);
        }

        [Fact]
        public void PostStateReachesSubscribersUntilTheyUnsubscribe()
        {
            UIMessengerService.MessagePosted += Listen;
            UIMessengerService.PostState("UIMessengerServiceTests", "Greeting", "hello", 7);
            UIMessengerService.MessagePosted -= Listen;
            // The second post uses a different message and attachment, so its absence can be told
            // apart from the first post.
            UIMessengerService.PostState("UIMessengerServiceTests", "Greeting", "after", 8);

            Assert.True(Received("UIMessengerServiceTests|Greeting|hello|7"));
            Assert.False(Received("UIMessengerServiceTests|Greeting|after|8"));
        }

        [Fact]
        public void AFailedDatabaseCallPostsTheBrokenConnectionNotice()
        {
            UIMessengerService.MessagePosted += Listen;
            try
            {
                // With no database reachable, the call should return 0 rather than throw, set
                // ConnectionState to Broken and post the notice addressed to MainWindow.
                Assert.Equal(0, DBClient.GetTotalCurriculumCredits(1));
            }
            finally
            {
                UIMessengerService.MessagePosted -= Listen;
            }

            Assert.Equal(ConnectionState.Broken, DBClient.ConnectionState);
            // Nothing after the last "|" means the notice carries a null or empty attachment.
            Assert.True(Received("MainWindow|DatabaseConnectionFailedNotification|OOPS! Database connection seems to be broken!|"));
        }
    }

    /// <summary>
    /// DeviceInfo and XML escaping.
    /// </summary>
    public class DeviceInfoAndXmlEscapingTests
    {
        [Fact]
        public void DeviceInfoGivesTheHostNameAndAnAddress()
        {
            string prefix = "Host name: " + Dns.GetHostName() + ", IP: ";
            string info = DeviceInfo.GetInfo();

            IPAddress address;
            Assert.StartsWith(prefix, info);
            // Everything after the prefix must parse as one IP address, so the info string ends
            // with the address.
            Assert.True(IPAddress.TryParse(info.Substring(prefix.Length), out address), info);
        }

        [Fact]
        public void XmlEscapingRoundTrips()
        {
            string text = "R&D <\"Lab\"> 'A'";
            string escaped = text.MakeXmlSafe();

            Assert.Equal("R&amp;D &lt;&quot;Lab&quot;&gt; &apos;A&apos;", escaped);
            // Parsing the escaped text both as an attribute value and as element content checks
            // that it is well-formed XML in either place and reads back as the original.
            Assert.Equal(text, XElement.Parse("<e t=\"" + escaped + "\">" + escaped + "</e>").Attribute("t").Value);
            Assert.Equal(text, escaped.XmlDecode());
            // Decoding runs only once: a doubly escaped &amp;lt; becomes &lt;, not <.
            Assert.Equal("&lt;", "&amp;lt;".XmlDecode());
            // Null passes through in both directions as null, rather than throwing or becoming
            // empty.
            Assert.Null(((string)null).MakeXmlSafe());
            Assert.Null(((string)null).XmlDecode());
        }
    }
}
