/*
 * Checks the "missing" column that closes each row of the audit list while a Food Safety Audit
 * draft is filled in. Each test builds a draft through AuditsTests.AddAudit on a new AppSession,
 * drives the screens with Do commands, and matches the comma-separated text after the row's last
 * "|".
 */
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>The rules of an audit's status: what the audit list says is missing.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class AuditStatusRulesTests
    {
        [Fact]
        public void ANewDraftListsItsSignaturesPartnerAndEachUnansweredGroupOnce_ButNoFieldNeverTyped()
        {
            using (var app = new AppSession())
            {
                var list = AuditsTests.AddAudit(app);
                // The trailing "\n" proves nothing follows the Interior group. The notes, contact
                // and name fields of a draft that were never typed in are therefore not listed.
                Assert.Contains("| Auditor signature, Client signature, Servicing Partner, Documentation group question, " +
                    "Exterior group question, Interior group question\n", list);
                Assert.Contains("[0] Food Safety Audit | 11/06/2026 13:15:00 | Yes\n", app.Do("tick showCompleted"));
            }
        }

        [Fact]
        public void AGroupDropsOutOnceItsYesNoAndNumericQuestionsAreAnswered_FreeFormOnesMayStayEmpty()
        {
            using (var app = new AppSession())
            {
                AuditsTests.AddAudit(app);
                // In group 0, only the Yes/No and numeric answers are given and the free-form one
                // stays empty, yet the group still drops out below.
                app.Do("pick list_view 0", "tap showAuditDetail", "tap Questions *", "pick answerChoice 0", "type answerNumeric 4");
                // Group 2 is answered the same way and group 1 is left untouched, so Exterior is
                // the only group still listed.
                app.Do("pick listViewList 2", "pick answerChoice 0", "pick answerChoice:2 1", "type answerNumeric 3");
                // Picking a partner on the Details tab removes "Servicing Partner" from the list.
                var list = app.Do("tap Details *", "pick servicePartner 0", "tap goBack");
                Assert.Contains("| Auditor signature, Client signature, Exterior group question\n", list);
            }
        }

        [Fact]
        public void ClearedNotesContactAndNameCountAsMissing()
        {
            using (var app = new AppSession())
            {
                AuditsTests.AddAudit(app);
                app.Do("pick list_view 0", "tap showAuditDetail");
                AuditsTests.AnswerAll(app);
                AuditsTests.CompleteAndSign(app);
                app.Do("pick list_view 0", "tap showAuditDetail");
                // A "type" with no text clears the field. Once emptied, these three fields are
                // listed as missing, unlike fields that were never typed in.
                app.Do("type technicianName", "type facilityAuditContact", "tap Notes *", "type auditNotes");
                var list = app.Do("tap goBack");
                Assert.Contains("| Audit Notes, Audit contact, Auditor Name\n", list);
            }
        }
    }
}
