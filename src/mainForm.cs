using System;
using System.Windows.Forms;

namespace locationAlarm
{
    /// <summary>
    /// The main window: the position, a bottom panel for GPS messages and the language menu.
    /// </summary>
    class mainForm : Form
    {
        public String longditude;          // Set by GpsConnector on each fix
        public String latitude;
        Label positionLabel = new Label();
        Label bottomPanel = new Label();
        Timer positionCheck = new Timer(); // Shows the GPS's readings while there is no reliable fix
        MenuItem languageMenu = new MenuItem();

        public mainForm()
        {
            positionLabel.Dock = DockStyle.Fill;
            bottomPanel.Dock = DockStyle.Bottom;
            Controls.Add(positionLabel);
            Controls.Add(bottomPanel);
            positionCheck.Interval = 1000;
            positionCheck.Tick += new EventHandler(positionCheck_Tick);
            foreach (String language in Program.xml.getLanguages())
            {
                languageMenu.MenuItems.Add(language, new EventHandler(language_Click));
            }
            Menu = new MainMenu();
            Menu.MenuItems.Add(languageMenu);
            setTexts();
        }

        private void setTexts()
        {
            Text = Program.xml.getXMLElement("title");
            languageMenu.Text = Program.xml.getXMLElement("language");
        }

        /// loadXML reads the language when it is built, so the file is loaded again
        private void language_Click(object sender, EventArgs e)
        {
            Program.lng = ((MenuItem)sender).Text;
            Program.xml = new loadXML(Program.languageFile);
            setTexts();
        }

        public void changeBottomPanel(String text)
        {
            bottomPanel.Text = text;
        }

        public void startPositionCheck()
        {
            positionCheck.Start();
        }

        public void unsetTheRIL()
        {
            positionCheck.Stop();
            positionLabel.Text = latitude + "\n" + longditude;
        }

        private void positionCheck_Tick(object sender, EventArgs e)
        {
            positionLabel.Text = Program.gps.getDebugInformation();
        }
    }
}
