/*
 * Tests the audit flow of one location through AppSession's scripted screen commands, checking
 * both the screen text and the in-memory server store, which is read under a lock on
 * app.Store.Sync. The static helpers are shared with other test classes. AddAudit creates a draft
 * and returns the audit list. AnswerAll and CompleteAndSign expect the audit detail to be open
 * already ("pick list_view 0", "tap showAuditDetail"), and CompleteAndSign ends back on the list.
 * PDF checks read the shown file through ShownPdf and poppler's pdfimages.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TorleMex.Tests.Pdf;
using TorleMex.Tests.Reports;
using Xunit;

namespace TorleMex.Tests.App
{
    /// <summary>Audits of a location: add, answer, sign, upload, remove and the audit PDF.</summary>
    [Collection("LOGBOOK_BASE_URI")]
    public class AuditsTests
    {
        /// <summary>
        /// Key of the location in the store, passed to Store.Facility here and in the device map
        /// tests.
        /// </summary>
        internal static readonly Guid Harbor = new Guid("2fc10053-7aa6-5542-bf0e-a6f5069156d0");

        /// <summary>Opens Harbor Foods Plant's audits from the search and adds a Food Safety Audit draft.</summary>
        internal static string AddAudit(AppSession app)
        {
            // Row 0 of the search result is taken to be the location these tests and Harbor refer
            // to.
            app.Do("tap showLocationNameSearch", "type name Harbor", "tap search", "pick list_view 0", "tap showLocationAudits");
            // Template row 0 is the Food Safety Audit. The text returned after "back" is the audit
            // list holding the new draft.
            Assert.Contains("[Success: Audit Created]", app.Do("tap showAddAudit", "pick listViewList 0", "tap addAudit"));
            return app.Do("back");
        }

        /// <summary>Answers every Yes/No and numeric question of the draft (free-form ones stay empty).</summary>
        internal static void AnswerAll(AppSession app)
        {
            // Group 0 gets a choice, the numeric 4 and a free-form text. The upload test expects
            // these stored as "True", "4" and the text.
            app.Do("tap Questions *", "pick answerChoice 0", "type answerNumeric 4", "type answerText Plan is current.");
            // Group 1 gets no free-form answer, so its third stored answer stays null.
            app.Do("pick listViewList 1", "pick answerChoice 0", "type answerNumeric 5");
            // "answerChoice:2" addresses the group's second Yes/No question. Choice 1 is stored as
            // "False", and the group's fourth question, left empty, stays null.
            app.Do("pick listViewList 2", "pick answerChoice 0", "pick answerChoice:2 1", "type answerNumeric 3");
        }

        /// <summary>Fills in the details, notes and both signatures, then goes back to the audit list.</summary>
        internal static string CompleteAndSign(AppSession app)
        {
            // Partner row 1 is the partner the upload test looks up by name through
            // ServicePartnerId.
            app.Do("tap Details *", "type technicianName Carl Moss", "type facilityAuditContact Dana Cruz", "pick servicePartner 1");
            app.Do("tap Notes *", "type auditNotes Overall good.", "tap Details *", "tap setSignatures");
            Assert.Contains("== SetSignaturesView", app.Screen);
            // Both pads are signed before saving. The saved audit then returns to its tab view.
            app.Do("sign clientSignature", "sign auditorSignature", "tap saveSignatures");
            Assert.Contains("== AuditTabView", app.Screen);
            return app.Do("tap goBack");
        }

        /// <summary>Both signatures (the JPEGs of page 1, each drawn in a box 200 wide by 65 high) are at least as
        /// high as their boxes at the scale of their width: the pads the views redraw them on have a height.</summary>
        internal static void AssertSignaturesFillTheirBoxes(ReportPdf report)
        {
            // Each "pdfimages -list" row starts with page, number and type, then width and height.
            // Only page-1 rows whose encoding column is jpeg match. Group 1 captures the width and
            // group 2 the height.
            var signatures = Regex.Matches(PdfTools.RunPoppler("pdfimages", "-list", report.File).Output, @"^\s+1\s+\d+\s+image\s+(\d+)\s+(\d+)\s.*\sjpeg\s", RegexOptions.Multiline);
            // Exactly two JPEGs must be on page 1.
            Assert.Equal(2, signatures.Count);
            // Cross-multiplying avoids division: height*200 >= width*65 is height/width >= 65/200.
            // For example, a 400-wide image needs at least 130 pixels of height. The matched row
            // is the failure message.
            Assert.All(signatures, m => Assert.True(int.Parse(m.Groups[2].Value) * 200 >= int.Parse(m.Groups[1].Value) * 65, m.Value));
        }

        [Fact]
        public void AnAnsweredAndSignedAuditIsUploadedIntoTheServersData()
        {
            using (var app = new AppSession())
            {
                AddAudit(app);
                // A new draft's quarter starts four months back; reopened, it keeps that month and,
                // on a period of Month, that month's start.
                var start = DateTime.Now.AddMonths(-4);
                // The month abbreviation comes from the invariant culture, so the check does not
                // depend on the machine's language.
                var month = "MvxSpinner #months \"" + start.ToString("MMM", CultureInfo.InvariantCulture) + "\"";
                Assert.Contains(month, app.Do("pick list_view 0", "tap showAuditDetail"));
                Assert.Contains(month, app.Do("back", "pick list_view 0", "tap showAuditDetail"));
                // With a period of Month, the stored start and end cover just that calendar month
                // (see the two date asserts below).
                app.Do("pick reportPeriods Month");
                AnswerAll(app);
                var list = CompleteAndSign(app);
                Assert.Contains("== LocationAuditsView", list);
                Assert.Contains("[0] Food Safety Audit", list);

                var uploaded = app.Do("pick list_view 0", "tap uploadAudit");
                Assert.Contains("[Success: Upload Completed]", uploaded);
                // The uploaded draft leaves the open list, and with the completed filter ticked
                // the list shows two rows.
                Assert.Contains("MvxListView #list_view (0 items)", uploaded);
                Assert.Contains("(2 items)", app.Do("tick showCompleted"));

                lock (app.Store.Sync)
                {
                    // The notes typed in CompleteAndSign single out the uploaded audit among the
                    // location's audits.
                    var audit = app.Store.Facility(Harbor).Audits.Single(a => a.AuditDetail.Notes == "Overall good.");
                    Assert.Equal("Dana Cruz", audit.AuditDetail.FacilityAuditContact);
                    Assert.Equal("Northline Services", audit.Partners.Single(p => p.Id == audit.AuditDetail.ServicePartnerId).Name);
                    Assert.Equal(new DateTime(start.Year, start.Month, 1), audit.AssesmentStartDate);
                    // The end is the last second of the month, e.g. 23:59:59 on day 30 for a
                    // 30-day month.
                    Assert.Equal(new DateTime(start.Year, start.Month, 1).AddMonths(1).AddSeconds(-1), audit.AssesmentEndDate);
                    Assert.StartsWith("[{", audit.AuditDetail.ClientSignature);
                    Assert.StartsWith("[{", audit.AuditDetail.AuditorSignature);
                    var answers = audit.QuestionGroups.SelectMany(g => g.Questions).Select(q => q.Answer.RawValue).ToList();
                    // Answers are in group order, then question order. The free-form questions
                    // left empty are null, the Yes/No ones "True"/"False", and the numeric ones
                    // their digits.
                    Assert.Equal(new[] { "True", "4", "Plan is current.", "True", "5", null, "True", "False", "3", null }, answers);
                }
            }
        }

        [Fact]
        public void AnAuditWithUnansweredQuestionsIsNotUploaded()
        {
            using (var app = new AppSession())
            {
                AddAudit(app);
                app.Do("pick list_view 0", "tap showAuditDetail");
                // The audit is signed with its details filled but no questions answered, so only
                // the questions are missing.
                CompleteAndSign(app);

                var refused = app.Do("pick list_view 0", "tap uploadAudit");
                // The message breaks its two lines with "\r\n".
                Assert.Contains("[Error: Upload FAILED.\r\nPlease complete all sections.]", refused);
                // The refused draft stays in the open list and the store's audit count for the
                // location stays one.
                Assert.Contains("MvxListView #list_view (1 items)", refused);
                lock (app.Store.Sync)
                    Assert.Single(app.Store.Facility(Harbor).Audits);
            }
        }

        [Fact]
        public void ARemovedDraftIsGoneAfterGoingBack()
        {
            using (var app = new AppSession())
            {
                Assert.Contains("MvxListView #list_view (1 items)", AddAudit(app));
                var removed = app.Do("pick list_view 0", "tap removeAudit");
                Assert.Contains("[Success: Audit Removed]", removed);
                Assert.Contains("MvxListView #list_view (0 items)", removed);
                // Leaving and reopening the audits shows the removal holds beyond the list that
                // was on screen.
                Assert.Contains("MvxListView #list_view (0 items)", app.Do("tap goBack", "tap showLocationAudits"));
            }
        }

        [Fact]
        public void TheAuditPdfShowsTheLocationTheDetailsAndTheAnswers()
        {
            using (var app = new AppSession())
            {
                AddAudit(app);
                // Row 0 of the completed filter is an audit whose contact and answers are already
                // filled in, unlike the new draft.
                var shown = app.Do("tick showCompleted", "pick list_view 0", "tap showPdf");
                // The second argument is the file name under which the app shows the PDF.
                var report = ShownPdf.Read(shown, "Chart.pdf");
                var text = report.Text;
                Assert.Contains("Harbor Foods Plant", text);
                Assert.Contains("Food Safety Audit", text);
                Assert.Contains("Location Contact: Dana Cruz", text);
                Assert.Contains("Question Group: Exterior", text);
                Assert.Contains("Are insect light traps working? - No", text);
                Assert.Contains("Facility Assessment Report", text);
                AssertSignaturesFillTheirBoxes(report);
            }
        }

        [Fact]
        public void LongAuditNotesGoOnOnTheNextPage()
        {
            // 400 phrases of "Bay n checked." make notes of several thousand characters.
            var notes = string.Join(" ", Enumerable.Range(1, 400).Select(i => "Bay " + i + " checked."));
            // The seed sets these notes on every stored audit of the location before the app
            // starts.
            using (var app = new AppSession(seed: s => s.Facility(Harbor).Audits.ForEach(a => a.AuditDetail.Notes = notes)))
            {
                AddAudit(app);
                var text = ShownPdf.Read(app.Do("tick showCompleted", "pick list_view 0", "tap showPdf"), "Chart.pdf").Text;
                Assert.Contains("Bay 1 checked.", text);
                // Finding both the first and the last phrase shows none of the notes was cut off.
                Assert.Contains("Bay 400 checked.", text);
            }
        }
    }
}
