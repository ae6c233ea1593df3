/*
 * Starts from the command line with a tax case file path and a tax year, and opens a dialog for
 * picking QuickImmo flats to import into that case. The dialog gets its data access object from
 * the factory and initialises it for the year. If that fails, the dialog marks itself as not
 * installed, and Main shows an error instead of the dialog. Choosing an entry in the combo box
 * rebuilds the flat list, either for one building or for all buildings. Import collects the
 * checked flats, each linked to its building, and passes them with the target file to the import
 * manager.
 */
using DalraTo;
using DalraTo.DataObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElteVex.Helper;

namespace ElteVex
{
    public class ImmoSelectWindow : Form
    {
        /// <summary>
        /// Set in InitQuickImmoDataAccess and read by every fill method, so it must exist before
        /// InitListView and FillObjectCombo run.
        /// </summary>
        private IQuickImmoDataAccess _immoDAL;
        private IContainer components;
        private Button btnImport;
        private Label label1;
        private ComboBox cbObjects;
        private ListView listFlats;
        private Button btnSelectAll;
        private Button btnAbbrechen;

        public string TargetTaxFile { get; set; }

        public bool IsQuickImmoInstalled { get; set; }

        /// <summary>
        /// QuickImmosteuerjahr
        /// </summary>
        public int TaxYear { get; set; }

        public ImmoSelectWindow(int taxYear)
        {
            InitializeComponent();

            TaxYear = taxYear;
            // InitListView must come before FillObjectCombo, because selecting the placeholder
            // entry there already fires SelectedIndexChanged and fills the list, which needs its
            // columns.
            if (InitQuickImmoDataAccess())
            {
                IsQuickImmoInstalled = true;
                InitListView();
                FillObjectCombo();
            }
            else
            {
                // Main reads this flag after construction and only calls ShowDialog when it is
                // true.
                IsQuickImmoInstalled = false;
                this.Hide();
                this.Close();
            }
        }

        /// <summary>
        /// Erstellt und initialisiert die QuickImmo-Datenzugriffsschicht.
        /// </summary>
        /// <returns><see langword="true"/> bei erfolgreicher Initialisierung.</returns>
        private bool InitQuickImmoDataAccess()
        {
            _immoDAL = QuickImmoDataAccessFactory.CreateQuickImmoDataAccess();
            return _immoDAL.Init(TaxYear);
        }

        /// <summary>
        /// Initialisiert die ListView.
        /// </summary>
        private void InitListView()
        {
            listFlats.CheckBoxes = true;
            listFlats.FullRowSelect = true;
            listFlats.View = View.Details;
            listFlats.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listFlats.Columns.Add("Wohnungen");
            listFlats.Columns.Add("Objektname");
            listFlats.Columns.Add("Mieter");
            listFlats.Columns.Add("Größe (m²)");
        }

        /// <summary>
        /// Füllt die List-View
        /// </summary>
        private void FillListView()
        {
            listFlats.Items.Clear();

            // Index 0 is the "<alle Objekte>" placeholder that FillObjectCombo adds first, so this
            // branch loads the flats of every building from the data access.
            if (cbObjects.SelectedIndex == 0)
            {
                foreach (ListEntry building in _immoDAL.GetBuildingsNames())
                {
                    FillListViewByBuilding(building);
                }
            }
            else
            {
                ListEntry selectedBuilding = cbObjects.SelectedItem as ListEntry;
                FillListViewByBuilding(selectedBuilding);
            }

            // Resizing after all rows are added fits each column to its widest cell.
            listFlats.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Fügt dem der List-View die Wohnungen dem angegebenen Gebäude hinzu.
        /// </summary>
        /// <param name="building">Gebäude.</param>
        private void FillListViewByBuilding(ListEntry building)
        {
            foreach (ListEntry flat in _immoDAL.GetFlatsNames(building.Id))
            {
                // Linking the flat to its building keeps the building available for the import,
                // which receives only the flat entries.
                flat.Parent = building;

                ListViewItem item = listFlats.Items.Add(flat.Name);
                item.Tag = flat;
                item.SubItems.Add(building.Name);
                item.SubItems.Add(flat.Description);
                // Queried once per flat, so each row costs one extra data access call to get its
                // area.
                var flatInfo = _immoDAL.GetFlatInformation(building.Id, flat.Id);
                item.SubItems.Add(flatInfo.Area.ToString());
            }
        }

        /// <summary>
        /// Befüllt die Combo-Box mit den QuickImmo-Objekten.
        /// </summary>
        private void FillObjectCombo()
        {
            ReadOnlyCollection<ListEntry> immoObjects = _immoDAL.GetBuildingsNames();
            // The placeholder's empty id never reaches GetFlatsNames, because index 0 enumerates
            // the real buildings instead.
            ListEntry allObjects = new ListEntry("", "<alle Objekte>");

            cbObjects.Items.Add(allObjects);
            foreach (ListEntry o in immoObjects)
            {
                cbObjects.Items.Add(o);
            }

            // Setting the selection raises SelectedIndexChanged, which performs the first
            // FillListView.
            cbObjects.SelectedItem = allObjects;
        }

        private void cbObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            FillListView();
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            List<ListEntry> objListe = new List<ListEntry>();
            foreach (ListViewItem flat in listFlats.CheckedItems)
            {
                // The Tag holds the ListEntry stored in FillListViewByBuilding, including its
                // Parent building.
                objListe.Add(flat.Tag as ListEntry);
            }

            BELRINO.BELRINOQuickImmoManager mgr = new BELRINO.BELRINOQuickImmoManager(this.TaxYear);
            // An empty list is passed if nothing is checked. The return value counts updated files
            // and only decides whether the confirmation message appears.
            int updatedFiles = mgr.StartImport(this.TargetTaxFile, objListe);

            // The dialog closes before the confirmation, so the message box appears on its own
            // after the window is gone.
            this.Hide();
            this.Close();

            if (updatedFiles > 0)
            {
                MessageBox.Show("Der Steuerfall wurde aktualisiert", Properties.Resources.TitleBarText);
            }
        }

        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listFlats.Items)
            {
                item.Checked = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnImport = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cbObjects = new System.Windows.Forms.ComboBox();
            this.listFlats = new System.Windows.Forms.ListView();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnAbbrechen = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnImport
            // 
            this.btnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImport.Location = new System.Drawing.Point(478, 324);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(75, 23);
            this.btnImport.TabIndex = 0;
            this.btnImport.Text = "Importieren";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Objekte:";
            // 
            // cbObjects
            // 
            this.cbObjects.FormattingEnabled = true;
            this.cbObjects.Location = new System.Drawing.Point(16, 30);
            this.cbObjects.Name = "cbObjects";
            this.cbObjects.Size = new System.Drawing.Size(276, 21);
            this.cbObjects.TabIndex = 2;
            this.cbObjects.SelectedIndexChanged += new System.EventHandler(this.cbObjects_SelectedIndexChanged);
            // 
            // listFlats
            // 
            this.listFlats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listFlats.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listFlats.Location = new System.Drawing.Point(4, 58);
            this.listFlats.Name = "listFlats";
            this.listFlats.Size = new System.Drawing.Size(640, 248);
            this.listFlats.TabIndex = 3;
            this.listFlats.UseCompatibleStateImageBehavior = false;
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSelectAll.Location = new System.Drawing.Point(16, 324);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(110, 23);
            this.btnSelectAll.TabIndex = 4;
            this.btnSelectAll.Text = "alles auswählen";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // btnAbbrechen
            // 
            this.btnAbbrechen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAbbrechen.Location = new System.Drawing.Point(559, 324);
            this.btnAbbrechen.Name = "btnAbbrechen";
            this.btnAbbrechen.Size = new System.Drawing.Size(75, 23);
            this.btnAbbrechen.TabIndex = 5;
            this.btnAbbrechen.Text = "Abbrechen";
            this.btnAbbrechen.UseVisualStyleBackColor = true;
            // 
            // ImmoSelectWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(646, 360);
            this.Controls.Add(this.btnAbbrechen);
            this.Controls.Add(this.btnSelectAll);
            this.Controls.Add(this.listFlats);
            this.Controls.Add(this.cbObjects);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnImport);
            this.Name = "ImmoSelectWindow";
            this.Text = "QuickImmobilie Import";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    static class ElteVex
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // args[0] must be the tax case path and args[1] the year; any further arguments are
            // ignored. int.Parse throws if the year is not numeric.
            if (args.Length > 1)
            {
                var taxFile = args[0];
                if (System.IO.File.Exists(taxFile))
                {
                    var taxYear = int.Parse(args[1]);
                    var immoWindow = new ImmoSelectWindow(taxYear);
                    immoWindow.TargetTaxFile = taxFile;

                    if (immoWindow.IsQuickImmoInstalled)
                    {
                        immoWindow.ShowDialog();
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.QuickImmoNotInstalled, Properties.Resources.TitleBarText,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    // Reached whether or not the dialog was shown, so the form is disposed in both
                    // cases.
                    immoWindow.Dispose();
                }
                else
                {
                    MessageBox.Show($"Der übergebene Steuerfall existiert nicht!\n{taxFile}", Properties.Resources.TitleBarText);
                }
            }
            else
            {
                MessageBox.Show("Die Anwendung wurde mit den falschen Parametern aufgerufen!", Properties.Resources.TitleBarText);
            }
        }
    }
}
