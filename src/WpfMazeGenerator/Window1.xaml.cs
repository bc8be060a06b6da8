/*
 * The main window builds a maze from a size and a shape chosen by the user, draws it on canvas1,
 * solves it on request and prints it between a header and a footer. The window also starts the
 * updater with the command-line arguments that App keeps in a static field, and shows the version
 * in its title. Until Generate succeeds, field m stays null and the solve and print handlers
 * return at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WpfMazeGenerator
{
	/// <summary>
	/// Interaction logic for Window1.xaml
	/// </summary>

	public partial class Window1 : Window
	{
		private AppUpdater.SimpleAppUpdater _Updater;
		private MazeModel m;
		private string _url = "http://mazegen.example/Maze.htm";
		private string _MyManifestUrl = "http://mazegen.example/dl/WpfMazeGenerator.exe.SimpleUpdaterManifest.xml";

		public Window1()
		{
			InitializeComponent();
			MyInitialize();
		}

		private void MyInitialize()
		{
			// This check runs before _Updater is assigned, so an About dialog shown from here
			// receives a null Updater.
			VerifyVersion();

			_Updater = new AppUpdater.SimpleAppUpdater(_MyManifestUrl);
			// The arguments come from App.OnApplicationStartup, which has to run before this
			// window is built.
			_Updater.Startup(App.CommandLineArgs);
			FillComboBox1();
			this.Title = this.Title + " v" + _Updater.AppCurrentVersion;
		}

		private void VerifyVersion()
		{
			// Check for presence of .NET 3.5.
			// just doing by the Registry approach.
			string[] KeyNames = { @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5" };

			// OpenSubKey returns null when the key is absent; in that case the About dialog is
			// shown modally, otherwise the opened key is closed.
			var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(KeyNames[0]);
			if (key == null)
			{
				var a = new About { Updater = _Updater };
				a.ShowDialog();
			}
			else
				key.Close();
		}

		private void FillComboBox1()
		{
			comboBox1.Items.Add("Select shape...");
			// Enum value 0 is skipped because list index 0 holds the prompt. Generate casts the
			// list index back to the enum, so positions match values as long as the nonzero values
			// run 1, 2, 3 and so on without gaps.
			foreach (int i in Enum.GetValues(typeof(MazeShapeEnum)))
			{
				if (i != 0)
				{
					string label = Enum.GetName(typeof(MazeShapeEnum), i);
					comboBox1.Items.Add(label);
				}
			}
			comboBox1.SelectedIndex = 0;
		}

		private void buttonGenerate_Click(object sender, RoutedEventArgs e)
		{
			textBox1.Background = System.Windows.Media.Brushes.White;
			comboBox1.Background = this.buttonGenerate.Background;

			int c = 0;
			// Text that fails to parse becomes -1, which the range check then rejects: "abc" and
			// "181" are refused, while "18" and "180" pass.
			try { c = int.Parse(this.textBox1.Text); }
			catch { c = -1; }

			if (c < 18 || c > 180)
			{
				textBox1.SelectAll();
				textBox1.Focus();
				textBox1.Background = System.Windows.Media.Brushes.LightPink;
				return;
			}

			if (comboBox1.SelectedIndex == 0)  //shape
			{
				comboBox1.Background = System.Windows.Media.Brushes.LightPink;
				comboBox1.Focus();
				return;
			}

			Cursor save = this.Cursor;
			this.Cursor = Cursors.Wait;

			// wipe out the existing maze.
			canvas1.Children.Clear();

			// The same count is passed for both dimensions, and the model draws into canvas1,
			// which was just cleared.
			m = new MazeModel((MazeShapeEnum)comboBox1.SelectedIndex, c, c, canvas1);
			// An indeterminate (null) check box counts as unchecked.
			m.Generate((checkBox1.IsChecked.HasValue) ? checkBox1.IsChecked.Value : false);
			this.Cursor = save;

			this.buttonPrint.Focus();
		}

		private void buttonSolve_Click(object sender, RoutedEventArgs e)
		{
			if (m == null)
				return;

			Cursor save = this.Cursor;
			this.Cursor = Cursors.Wait;
			m.Solve((checkBox2.IsChecked.HasValue) ? checkBox2.IsChecked.Value : false);
			this.Cursor = save;
		}




		/// <summary>
		/// The method stacks a header table, a fixed 720x816 rectangle painted with viewbox1, and a
		/// footer table. It reads m.MazeGeometry, so it needs a generated maze.
		/// </summary>
		private UIElement GetThingToPrint()
		{
			var sp = new StackPanel();
			sp.Margin = new Thickness(10.0);
			sp.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			
			FlowDocumentScrollViewer fvs = new FlowDocumentScrollViewer();
			sp.Children.Add(fvs);
			fvs.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled;

			FlowDocument fd = new FlowDocument();
			fvs.Document = fd;
			
			Section sec = new Section();
			fd.Blocks.Add(sec);

			Paragraph p = new Paragraph();
			p.TextAlignment = System.Windows.TextAlignment.Center;
			p.FontSize = 20.0;
			p.Inlines.Add(new LineBreak());
			sec.Blocks.Add(p);

			var headerTable = new Table();
			headerTable.CellSpacing = 0.0;
			headerTable.Columns.Add(new TableColumn());
			headerTable.Columns.Add(new TableColumn());
			headerTable.RowGroups.Add(new TableRowGroup());
			headerTable.RowGroups[0].Rows.Add(new TableRow());
			var row = headerTable.RowGroups[0].Rows[0];
			row.FontSize = 12.0;
			row.FontFamily = new FontFamily("Century Gothic");
			
			p = new Paragraph(new Run("Name ____________________________"));
			p.TextAlignment = System.Windows.TextAlignment.Left;
			TableCell cell = new TableCell(p);
			cell.Padding = new Thickness(0.0);
			row.Cells.Add(cell);

			p = new Paragraph(new Run("Date __________________________________"));
			p.TextAlignment = System.Windows.TextAlignment.Right;
			cell = new TableCell(p);
			cell.Padding = new Thickness(0.0);
			row.Cells.Add(cell);

			sec.Blocks.Add(headerTable);
			


			
			// Here you paint a visual - probably a viewbox that contains the path geometry 
			// of the maze.  This gets sent to the printer, but has to fit within the
			// printable region. 
			VisualBrush vb = new VisualBrush();
			vb.Visual = viewbox1;
			vb.Stretch = Stretch.None;
			
			Rect actual = m.MazeGeometry.GetRenderBounds(new Pen());
			
			Rectangle rect = new Rectangle();
			rect.Height = 816.0;
			rect.Width = 720.0;
			rect.Fill = vb;
			
			TransformGroup tg = new TransformGroup();			
			double rectCenterX = rect.Width / 2.0;
			double rectCenterY = rect.Height / 2.0;

			double rect_aspect = rect.Width / rect.Height;
			double actual_aspect = actual.Width / actual.Height;
			double actual_inv_aspect = actual.Height / actual.Width;
			
			// A and B measure how far the maze's aspect ratio, upright or turned, is from the
			// rectangle's ratio of about 0.882. For a 400x300 maze, A is about -0.51 and B about
			// 0.15, so the maze is rotated; for a 300x400 maze the values swap and it stays
			// upright.
			var A = 1.0 - (actual_aspect / rect_aspect);
			var B = 1.0 - (actual_inv_aspect / rect_aspect);
			bool scaleActualByWidth = Math.Abs(A) < Math.Abs(B);
			
			double ScaleX = 0.0, ScaleY = 0.0;
			if (scaleActualByWidth)
			{
				ScaleX = rect.Height / actual.Height;
				ScaleY = rect.Width / actual.Width;
			}
			else
			{
				// The rotated branch swaps which maze dimension is set against the rectangle's
				// height and width.
				var r = new RotateTransform(270.0, rectCenterX, rectCenterY);
				tg.Children.Add(r);
				ScaleX = rect.Height / actual.Width;
				ScaleY = rect.Width / actual.Height;
			}
			
			// The smaller ratio is used so the maze fits both ways, and it is then enlarged by a
			// fixed factor. Rotation and scaling both pivot on the rectangle's centre, and because
			// they are render transforms, layout still sees 720x816.
			double scale = Math.Min(ScaleX, ScaleY);
			
			scale *= 1.36;
			
			var s = new ScaleTransform(scale, scale, rectCenterX, rectCenterY);
			tg.Children.Add(s);
			rect.RenderTransform = tg;

			sp.Children.Add(rect);


			fvs = new FlowDocumentScrollViewer();
			sp.Children.Add(fvs);
			fvs.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled;

			fd = new FlowDocument();
			fvs.Document = fd;

			sec = new Section();
			fd.Blocks.Add(sec);

			// The footer shows the day name, abbreviated month, day and year.
			string created = string.Format("created {0}", DateTime.Now.ToString("dddd, MMM d, yyyy"));

			var footerTable = new Table();
			footerTable.CellSpacing = 0.0;
			footerTable.Columns.Add(new TableColumn());
			footerTable.Columns.Add(new TableColumn());
			footerTable.RowGroups.Add(new TableRowGroup());
			footerTable.RowGroups[0].Rows.Add(new TableRow());
			row = footerTable.RowGroups[0].Rows[0];
			row.FontSize = 12.0;
			row.FontFamily = new FontFamily("Century Gothic");

			p = new Paragraph(new Run(created));
			p.TextAlignment = System.Windows.TextAlignment.Left;
			cell = new TableCell(p);
			cell.Padding = new Thickness(0.0);
			row.Cells.Add(cell);

			p = new Paragraph(new Run(_url));
			p.TextAlignment = System.Windows.TextAlignment.Right;
			cell = new TableCell(p);
			cell.Padding = new Thickness(0.0);
			row.Cells.Add(cell);

			sec.Blocks.Add(footerTable);
			return sp;
		}





		private void buttonPrint_Click(object sender, RoutedEventArgs e)
		{
			if (m == null)
				return;

			PrintDialog pd = new PrintDialog();
			if (pd.ShowDialog().GetValueOrDefault())
			{
				// NB: cannot print it before it's been measure()'d and arrange()'d!
				UIElement printThis = GetThingToPrint();
				// Measure uses a box 96 units narrower and shorter than the printable area; the
				// desired size it returns drives Arrange.
				printThis.Measure(new Size(pd.PrintableAreaWidth-96, pd.PrintableAreaHeight-96));
				Size sz = printThis.DesiredSize;

				string p = pd.PrintQueue.FullName;
				// Queues whose full name contains that writer name get the content at the origin,
				// while others centre it horizontally: a printable width of 816 and a desired
				// width of 720 give a left offset of 48.
				if (p.IndexOf("XPS Document Writer") >= 0)
					printThis.Arrange(new Rect(new Point(0, 0), sz));
				else
				{
					Point marginTopLeft = new Point((pd.PrintableAreaWidth - sz.Width) / 2, 0);
					printThis.Arrange(new Rect(marginTopLeft, sz));
				}

				// The window title becomes the print job's description.
				pd.PrintVisual(printThis, this.Title);
			}
		}

		private void textBox1_GotFocus(object sender, RoutedEventArgs e)
		{
			textBox1.SelectAll();
		}

		private void textBox1_LostFocus(object sender, RoutedEventArgs e)
		{
			// This clears the pink error highlight set by a failed size check.
			textBox1.Background = System.Windows.Media.Brushes.White;
		}

		public void Info(object sender, RoutedEventArgs e)
		{
			var a = new About { Updater = _Updater };
			a.ShowDialog();
		}

		private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Choosing a shape removes the pink highlight left by a missing selection.
			comboBox1.Background = this.buttonGenerate.Background;
		}
	}

	public partial class App : System.Windows.Application
	{
		public static string[] CommandLineArgs;

		private void OnApplicationStartup(object sender, StartupEventArgs e)
		{
			// Window1 reads this static field when it starts the updater.
			App.CommandLineArgs = e.Args;
		}
	}
}
