/*
 * Drives a CookieTester form by planting hidden field values through reflection and clicking its
 * buttons, then asserting on its private counters and on the message boxes it opens. Open builds a
 * form with a 2.5 cookie and a 100–110 target. Answer fixes the tub weight, clicks one button and
 * reads the running count of right answers. Boxes wraps any step that may open a modal message
 * box, so that a forms timer closes the box and records its text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Scale_Tutor.Tests
{
    // One class, so xunit runs these form tests one at a time (Mono's forms want one thread).
    public class CookieTesterTests
    {
        /// <summary>
        /// Selects private instance fields, such as currentTub, correct, amountOfTubs and the
        /// message box's text.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        // Cookie 2.5, tubs must end between 100 and 110.
        private static CookieTester Open(int maxCookieDifference, int timePerTub, bool showResultPerTub)
        {
            CookieTester form = new CookieTester(2.5, 100, 110, maxCookieDifference, timePerTub, showResultPerTub);
            form.Show();
            return form;
        }

        private static object Get(CookieTester form, string field)
        {
            // GetField returns null for an unknown name, so a misspelled field fails here with a
            // NullReferenceException.
            return typeof(CookieTester).GetField(field, Hidden).GetValue(form);
        }

        // Sets the tub shown to a known weight, clicks the button, and returns how many answers were right.
        private static int Answer(CookieTester form, double tub, string button)
        {
            // Overwriting the tub the form picked at random makes the outcome known; Single throws
            // unless exactly one button has that text.
            typeof(CookieTester).GetField("currentTub", Hidden).SetValue(form, tub);
            form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            return (int)Get(form, "correct");
        }

        // Runs the action while a timer closes, every holdMs, the message boxes it opened; returns their texts.
        private static List<string> Boxes(int holdMs, Action action)
        {
            List<string> texts = new List<string>();
            // A Windows Forms timer ticks on the UI thread only while messages are pumped, that
            // is, inside a message box's modal loop or inside DoEvents.
            Timer closer = new Timer();
            closer.Interval = holdMs;
            closer.Tick += (s, e) =>
            {
                // ToList copies the matches first, because Close changes Application.OpenForms
                // during the loop.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add((string)box.GetType().GetField("msgbox_text", Hidden).GetValue(box));
                    box.Close();
                }
            };
            closer.Start();
            // action runs synchronously, so any box it opened has been closed and read by the time
            // it returns.
            action();
            closer.Stop();
            return texts;
        }

        [Fact]
        public void OpeningShowsButtonsAndATubInTheWidenedRange()
        {
            using (CookieTester form = Open(3, 0, false))
            {
                string[] buttons = form.Controls.OfType<Button>().Select(b => b.Text).ToArray();
                Assert.Equal(new[] { "Add 1", "Take 1", "Add 2", "Take 2", "Add 3", "Take 3", "Send" }, buttons);

                // The single label holds the tub weight and is parsed with the current culture.
                double shown = double.Parse(form.Controls.OfType<Label>().Single().Text, CultureInfo.CurrentCulture);
                // With a 2.5 cookie and a difference of 3, the range widens to 100 − 7.5 = 92.5
                // and 110 + 7.5 = 117.5.
                Assert.InRange(shown, 92.5, 117.5);
                Assert.Equal(Math.Round(shown, 1), shown);
            }
        }

        [Fact]
        public void AddTakeAndSendAreJudgedAndANewTubFollowsEach()
        {
            using (CookieTester form = Open(3, 0, false))
            {
                // 98 + 2.5 = 100.5 and 112 − 2.5 = 109.5 count, while 111 sent as is, 108 + 2.5 =
                // 110.5 and 101 − 2.5 = 98.5 fall outside, so the count stays 2.
                Assert.Equal(1, Answer(form, 98, "Add 1"));
                Assert.Equal(2, Answer(form, 112, "Take 1"));
                Assert.Equal(2, Answer(form, 111, "Send"));
                Assert.Equal(2, Answer(form, 108, "Add 1"));
                Assert.Equal(2, Answer(form, 101, "Take 1"));
                // The count starts at 1 for the first tub and rises by one with each of the five
                // answers.
                Assert.Equal(6, Get(form, "amountOfTubs"));
            }
        }

        [Fact]
        public void AnswersExactlyOnTheEndsCountAndJustOutsideDoNot()
        {
            using (CookieTester form = Open(1, 0, false))
            {
                // 97.5 + 2.5 = 100 and 112.5 − 2.5 = 110 land exactly on the ends, while 99.9 and
                // 110.1 miss by a tenth.
                Assert.Equal(1, Answer(form, 97.5, "Add 1"));
                Assert.Equal(2, Answer(form, 112.5, "Take 1"));
                Assert.Equal(2, Answer(form, 97.4, "Add 1"));
                Assert.Equal(2, Answer(form, 112.6, "Take 1"));
            }

            // A cookie of 0.1 is not exact in binary; these totals lie exactly on the ends.
            using (CookieTester form = new CookieTester(0.1, 100.4, 105.1, 2, 0, false))
            {
                form.Show();
                // 104.9 + 0.2 reaches 105.1 and 100.6 − 0.2 reaches 100.4.
                Assert.Equal(1, Answer(form, 104.9, "Add 2"));
                Assert.Equal(2, Answer(form, 100.6, "Take 2"));
            }
        }

        [Fact]
        public void ResultPerTubSaysCorrectOrWrong()
        {
            using (CookieTester form = Open(3, 0, true))
            {
                // 105 lies inside 100–110 and 120 lies past it, and each answer opens exactly one
                // box.
                Assert.Equal(new[] { "That was correct!" }, Boxes(100, () => Answer(form, 105, "Send")));
                Assert.Equal(new[] { "That was wrong." }, Boxes(100, () => Answer(form, 120, "Send")));
            }
        }

        [Fact]
        public void ATubLeftAloneIsSentWhenItsTimeIsUpAndAnOpenResultIsNotJudgedAgain()
        {
            using (CookieTester form = Open(3, 1, true))
            {
                // The planted 105 is what gets sent when the time runs out, so the box is expected
                // to say it was correct.
                typeof(CookieTester).GetField("currentTub", Hidden).SetValue(form, 105.0);
                List<string> texts = Boxes(100, () =>
                {
                    Stopwatch waited = Stopwatch.StartNew();
                    // The loop ends once the tub count leaves 1, or after 5 s, so a timer that
                    // never fires fails the test instead of hanging it.
                    while ((int)Get(form, "amountOfTubs") == 1 && waited.ElapsedMilliseconds < 5000)
                        Application.DoEvents();
                });
                Assert.Equal(new[] { "That was correct!" }, texts);
                Assert.Equal(2, Get(form, "amountOfTubs"));

                // The result box stays open past the tub's second.
                Assert.Single(Boxes(1500, () => Answer(form, 105, "Send")));
                // Only the click is judged: correct goes from 1 to 2 and the count from 2 to 3.
                Assert.Equal(2, Get(form, "correct"));
                Assert.Equal(3, Get(form, "amountOfTubs"));

                // Closed before the round ends, the form's tub is no longer sent.
                form.Close();
                // Pumping for 1.5 s after closing gives any leftover tub timer a chance to fire.
                Stopwatch closed = Stopwatch.StartNew();
                while (closed.ElapsedMilliseconds < 1500)
                    Application.DoEvents();
                Assert.Equal(3, Get(form, "amountOfTubs"));
            }
        }

        [Fact]
        public void TheFifteenthAnswerShowsTheScoreAndCloses()
        {
            // There is no using block, because the test checks that the form is disposed after the
            // last answer.
            CookieTester form = Open(3, 0, false);
            List<string> texts = new List<string>();
            for (int i = 1; i <= 15; i++)
                texts.AddRange(Boxes(100, () => Answer(form, i <= 4 ? 105 : 120, "Send")));
            Assert.Equal(new[] { "Correct: 4/15" }, texts);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void GetRandomNumberStaysInRangeWithOneDecimal()
        {
            using (CookieTester form = Open(3, 0, false))
            {
                for (int i = 0; i < 50; i++)
                {
                    // Each of 50 draws must fall inside the widened range and carry at most one
                    // decimal.
                    double number = form.GetRandomNumber(92.5, 117.5);
                    Assert.InRange(number, 92.5, 117.5);
                    Assert.Equal(Math.Round(number, 1), number);
                }
            }
        }
    }
}
