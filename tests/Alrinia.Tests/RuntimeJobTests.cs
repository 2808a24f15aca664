using System.Linq;
using Newtonsoft.Json.Linq;
using valtara.Business.MyBook.Model;
using Xunit;

namespace Alrinia.Tests
{
    [Collection("loopback")]
    public class RuntimeJobTests
    {
        private static string K(int id) => CallerCheck.anw(id);

        private static JObject Entry(string kind, string message, bool flagsAsBooleans = false, string active = "1")
        {
            JObject properties = new JObject
            {
                [K(1061121277)] = kind,
                [K(1061118872)] = message,
                [K(1061118869)] = "3",
                [K(1061118857)] = active,
            };
            foreach (int flag in new[] { 1061121025, 1061121074, 1061121058, 1061121109 })
            {
                properties[K(flag)] = flagsAsBooleans ? new JValue(true) : new JValue("1");
            }
            JObject paging = new JObject { [K(1061121525)] = "1", [K(1061121250)] = "2", [K(1061121258)] = "x", [K(1061121054)] = "4" };
            return new JObject { [K(1061121224)] = paging, [K(1061126288)] = properties };
        }

        private static JObject Group(int page, params JObject[] entries)
        {
            JObject group = new JObject { [K(1061121192)] = "t", [K(1061121223)] = new JArray(entries) };
            foreach (int field in new[] { 1061121342, 1061121325, 1061121371, 1061121355, 1061121403, 1061121387, 1061121179, 1061121162, 1061121210 })
            {
                group[K(field)] = 0;
            }
            group[K(1061121292)] = page;
            return group;
        }

        [Fact]
        public void PdfTableOfContentsKeepsTheKnownEntriesAndLabelsGroupsAndChapters()
        {
            JObject reply = new JObject
            {
                [K(1061121309)] = "Book",
                [K(1061121504)] = new JArray(
                    Group(12, Entry(KeyTable.Keys[2], "Chapter A"), Entry(KeyTable.Keys[4], "Chapter B", true),
                        Entry(KeyTable.Keys[0], "hidden", active: "0"), Entry("other", "skipped")),
                    Group(20, Entry(KeyTable.Keys[0], "hidden", active: "0"))),
            };

            ModelImporter model = new ModelImporter(reply.ToString());

            ReaderState group = Assert.Single(model.Groups);
            Assert.Equal(new[] { "Chapter A", "Chapter B" }, group.ChapterEntries.Select(e => e.Message));
            Assert.Equal(-1, group.ChapterEntries[0].PageSize);
            StatusMessageBuilder header = new StatusMessageBuilder();
            header.SetStatusText(K(1061108071));
            header.SetErrorCode(group.IntValue01);
            Assert.EndsWith("12", header.BuildMessage());
            foreach (ConfigurationData entry in group.ChapterEntries)
            {
                StatusMessageBuilder chapter = new StatusMessageBuilder();
                chapter.SetStatusText(entry.Title);
                chapter.SetDetail(entry);
                Assert.EndsWith(entry.Message, chapter.BuildMessage());
            }
            StatusMessageBuilder unknown = new StatusMessageBuilder();
            unknown.SetDetail(new ConfigurationData { Title = "other", Message = "m" });
            Assert.Equal(string.Empty, unknown.BuildMessage());
        }

        [Fact]
        public void MarkFinishedIsOfferedOnlyUnderTheUsersOptionForAnOwnedUnfinishedBook()
        {
            ServiceRegistry.GetHostProvider().GetCurrentUser().MarkAsFinishOption = 2;

            Assert.True(BookActions.CanMarkAsFinished(new Book(), 2));
            Assert.False(BookActions.CanMarkAsFinished(new Book(), 1));
            Assert.False(BookActions.CanMarkAsFinished(new Book { IsSample = true }, 2));
            Assert.False(BookActions.CanMarkAsFinished(new Book { IsFinished = 1 }, 2));
        }
    }
}
