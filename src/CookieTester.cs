using System;
using System.Windows.Forms;
using System.Drawing;

namespace Scale_Tutor
{
    public partial class CookieTester : Form
    {
        private double cookieWeight;
        private double tubMinimum;
        private double tubMaximum;
        private int maxCookieDifference;
        private int timePerTub;
        private bool showResultPerTub = false;

        private int amountOfTubs = 0;
        private int correct = 0;

        private Label tubWeightLabel;
        private double currentTub;
        private Timer tubTimer;

        public CookieTester()
        {
            // dit bestaat enkel omdat windows het vree vond.
            InitializeComponent();
        }

        public CookieTester(double cookieWeight, double tubMinimum, double tubMaximum, int maxCookieDifference, int timePerTub, bool showResultPerTub)
        {
            InitializeComponent();

            // Each Add/Take row is 50 pixels high, so the form grows with maxCookieDifference; the
            // extra 50 below makes room for Send.
            this.Height = 150 + (50 * maxCookieDifference);

            this.cookieWeight = cookieWeight;
            this.tubMinimum = tubMinimum;
            this.tubMaximum = tubMaximum;
            this.maxCookieDifference = maxCookieDifference;
            this.timePerTub = timePerTub;
            this.showResultPerTub = showResultPerTub;

            tubWeightLabel = new Label();
            tubWeightLabel.Font = new Font(FontFamily.GenericSansSerif, 32);
            tubWeightLabel.AutoSize = true;
            tubWeightLabel.Text = "000.0";
            tubWeightLabel.SetBounds((this.Width / 2) - ((int)(tubWeightLabel.Width / 1.5)), 32, 0, 0);
            tubWeightLabel.Refresh();
            Controls.Add(tubWeightLabel);

            newTub();
            this.FormClosed += new FormClosedEventHandler(CookieTester_FormClosed);

            // voeg de buttons toe
            for(int i = 1; i <= maxCookieDifference; i++)
            {
                Button add = new Button();
                add.Location = new Point(25, 50 + (50*i));
                add.Height = 40;
                add.Width = 75;
                add.Text = "Add " + i;
                add.Click += buttonClick;

                Controls.Add(add);

                Button take = new Button();
                take.Location = new Point(165, 50 + (50 * i));
                take.Height = 40;
                take.Width = 75;
                take.Text = "Take " + i;
                take.Click += buttonClick;

                Controls.Add(take);
            }

            this.Height += 50;

            Button send = new Button();
            send.Location = new Point(100, 100 + (maxCookieDifference * 50));
            send.Height = 40;
            send.Width = 65;
            send.Text = "Send";
            send.Click += buttonClick;
            Controls.Add(send);
        }

        private void buttonClick(object sender, EventArgs args)
        {
            Button theButton = (Button)sender;
            string text = theButton.Text;

            // Routing uses the button caption, so captions must stay "Add n", "Take n" or "Send";
            // renaming or translating a button breaks this parsing.
            if (text.Contains("Add "))
            {
                text = System.Text.RegularExpressions.Regex.Replace(text, "Add ", "");
                int val = Convert.ToInt32(text);

                takeGuess(val);
            }
            else if (text.Contains("Take "))
            {
                text = System.Text.RegularExpressions.Regex.Replace(text, "Take ", "");
                // Take buttons give a negative count, so takeGuess subtracts that many cookie
                // weights from the tub.
                int val = 0 - Convert.ToInt32(text);

                takeGuess(val);
            }
            else if (text.Equals("Send"))
            {
                takeGuess(0);
            }
        }

        /// <summary>
        /// Berekent de volgende Tub.
        /// 
        /// Voor de veiligheid, heeft de Tub zowel boven als onder de eisen extra ruimte, afhankelijk van het aantal cookies dat mag worden opgegeven.
        /// </summary>
        private void newTub()
        {
            // After fifteen tubs the score is shown and the form closes; amountOfTubs counts tubs
            // shown, including the current one.
            if (amountOfTubs == 15)
            {
                if (tubTimer != null)
                    tubTimer.Stop();

                MessageBox.Show("Correct: " + correct + "/15");
                Close();
            }
            else
            {
                // The range is widened by maxCookieDifference cookies on both sides, so every tub
                // can be fixed with at most that many adds or takes. Example: cookie 2.5, range
                // 100–110, max 3 gives tubs from 92.5 to 117.5.
                currentTub = GetRandomNumber(tubMinimum - (cookieWeight * maxCookieDifference), tubMaximum + (cookieWeight * maxCookieDifference));

                amountOfTubs++;
                tubWeightLabel.Text = "" + currentTub;
                tubWeightLabel.Refresh();

                if (timePerTub > 0)
                {
                    if (tubTimer != null)
                        tubTimer.Stop();

                    // A fresh timer is made per tub so the countdown restarts; the old one is
                    // stopped first so it cannot also fire.
                    tubTimer = new Timer();
                    tubTimer.Tick += new EventHandler(tubTimer_Tick);
                    tubTimer.Interval = timePerTub*1000; // in miliseconds
                    tubTimer.Start();
                }
            }
        }

        private void CookieTester_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A tub's timer would go on sending tubs to the closed form, so it stops with the form.
            if (tubTimer != null)
                tubTimer.Stop();
        }

        private void tubTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped before scoring, so a timed-out tub counts as a Send with no
            // change and is only right if it was already in range.
            tubTimer.Stop();
            takeGuess(0);
        }

        /// <summary>
        /// Berekent een getal tussen minimum en maximum
        /// </summary>
        /// <param name="minimum">Het minimale aantal</param>
        /// <param name="maximum">Het maximale aantal</param>
        /// <returns>Een random getal</returns>
        public double GetRandomNumber(double minimum, double maximum)
        {
            // A new Random per call is seeded from the clock, so calls very close together can
            // give the same tub.
            Random random = new Random();

            // Rounded to one decimal so the label shows a weight like the scale would; both range
            // ends are inclusive.
            return Math.Round(random.NextDouble() * (maximum - minimum) + minimum, 1, MidpointRounding.AwayFromZero);
        }

        private void takeGuess(int cookiesToAdd)
        {
            // An answered tub's timer stops here, so it cannot judge the tub again while its result is shown.
            if (tubTimer != null)
                tubTimer.Stop();

            // Rounded, as a cookie weight like 0.1 is not exact in binary and could otherwise put a
            // total that lies on a bound just outside it.
            double total = Math.Round((cookiesToAdd*cookieWeight) + currentTub, 10);

            // Both bounds are inclusive, so a total exactly on tubMinimum or tubMaximum counts as
            // correct.
            if(total <= tubMaximum && total >= tubMinimum)
            {
                // JUIST!
                if (showResultPerTub)
                    MessageBox.Show(this, "That was correct!");

                correct++;
            }
            else
            {
                if (showResultPerTub)
                    MessageBox.Show(this, "That was wrong.");
            }

            newTub();
        }
    }
}
