/*
 * Edit form for a weather panel's temperature unit, refresh rate and location. The constructor
 * needs the panel before InitializeText and the check box handlers run; it then mirrors Unit into
 * the two check boxes and RefreshRate, in seconds, into the combo box. Checking a box writes Unit
 * at once, and the search button opens a city search form and refreshes the location label. The
 * chosen refresh rate is written back only when the form closes, which the Save menu item
 * triggers.
 */
namespace TitaniumAlloy
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using Microsoft.Win32;

	/// <summary>
	/// TAWeatherEditForm.
	/// </summary>
	internal partial class TAWeatherEditForm : Form
	{
		/// <summary>
		/// Create an edit form given a weather panel.
		/// </summary>
		/// <param name="weatherPanel">Weather panel.</param>
		public TAWeatherEditForm(WeatherPanel weatherPanel)
		{
			// Assigned first, because InitializeText and the check box handlers fired by setting
			// Checked below both read the panel.
			this.weatherPanel = weatherPanel;
			InitializeComponent();
			InitializeText();
			Common.SetButtonTheme(this.button1);
			if (weatherPanel.Unit.Equals("F"))
			{
				checkBox2.Checked = true;
				checkBox1.Checked = false;
			}
			else
			{
				// Any unit other than F selects Celsius, and the handler that fires then rewrites
				// Unit to C.
				checkBox1.Checked = true;
				checkBox2.Checked = false;
			}
			comboBox1.Items.Add(Resources.RefreshRate30Minutes);
			comboBox1.Items.Add(Resources.RefreshRate1Hour);
			comboBox1.Items.Add(Resources.RefreshRate2Hours);
			comboBox1.Items.Add(Resources.RefreshRate4Hours);
			comboBox1.Items.Add(Resources.RefreshRate6Hours);
			comboBox1.Items.Add(Resources.RefreshRate8Hours);
			comboBox1.Items.Add(Resources.RefreshRateManual);
			// Rates are in seconds, so 30 * 60 = 1800 is thirty minutes; a value not in the list,
			// such as three hours, selects Manual and is saved back as int.MaxValue when the form
			// closes.
			switch(weatherPanel.RefreshRate)
			{
				case 30 * 60:
					comboBox1.SelectedIndex = 0;
					break;
				case 60 * 60:
					comboBox1.SelectedIndex = 1;
					break;
				case 2 * 60 * 60:
					comboBox1.SelectedIndex = 2;
					break;
				case 4 * 60 * 60:
					comboBox1.SelectedIndex = 3;
					break;
				case 6 * 60 * 60:
					comboBox1.SelectedIndex = 4;
					break;
				case 8 * 60 * 60:
					comboBox1.SelectedIndex = 5;
					break;
				default:
					comboBox1.SelectedIndex = 6;
					break;
			}
		}

		/// <summary>
		/// Initialize text.
		/// </summary>
		private void InitializeText()
		{
			menuItem1.Text = Resources.SaveMenuItem;
			label1.Text = Resources.LocationLabel + " " + weatherPanel.LocationFriendlyName;
			label2.Text = Resources.RefreshRateLabel;
			label3.Text = Resources.WeatherPanelFindCity;
			checkBox1.Text = Resources.Celsius;
			checkBox2.Text = Resources.Fahrenheit;
			button1.Text = Resources.Search;
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// Closing raises the Closing event, where the refresh rate is stored; the unit was
			// already stored when a box was checked.
			this.Close();
		}

		private void TAWeatherEditForm_Resize(object sender, EventArgs e)
		{
			// Widths follow the screen, with the left margin kept on both sides: on a 480-wide
			// screen with Left 4, the check boxes are 232 wide and the second starts at 4 * 3 +
			// 232 = 244.
			Rectangle bounds = Screen.PrimaryScreen.Bounds;
			label1.Width = bounds.Width - label1.Left * 2;
			label2.Width = bounds.Width - label2.Left * 2;
			label3.Width = bounds.Width - label2.Left * 2;
			textBox1.Width = bounds.Width - textBox1.Left * 2;
			button1.Width = bounds.Width - button1.Left * 2;
			checkBox1.Width = bounds.Width / 2 - checkBox1.Left * 2;
			checkBox2.Left = checkBox1.Left * 3 + checkBox1.Width;
			checkBox2.Width = checkBox1.Width;
		}

		private void TAWeatherEditForm_Closing(object sender, CancelEventArgs e)
		{
			switch(comboBox1.SelectedIndex)
			{
				case 0:
					weatherPanel.RefreshRate = 30 * 60;
					break;
				case 1:
					weatherPanel.RefreshRate = 60 * 60;
					break;
				case 2:
					weatherPanel.RefreshRate = 2 * 60 * 60;
					break;
				case 3:
					weatherPanel.RefreshRate = 4 * 60 * 60;
					break;
				case 4:
					weatherPanel.RefreshRate = 6 * 60 * 60;
					break;
				case 5:
					weatherPanel.RefreshRate = 8 * 60 * 60;
					break;
				default:
					// Manual, or no selection at index -1, stores int.MaxValue.
					weatherPanel.RefreshRate = int.MaxValue;
					break;
			}
		}

		private void checkBox1_CheckStateChanged(object sender, EventArgs e)
		{
			// Only checking a box acts, so unticking the checked box leaves both boxes unchecked
			// and Unit unchanged.
			if(checkBox1.Checked)
			{
				weatherPanel.Unit = "C";
				checkBox2.Checked = false;
			}
		}

		private void checkBox2_CheckStateChanged(object sender, EventArgs e)
		{
			if(checkBox2.Checked)
			{
				weatherPanel.Unit = "F";
				checkBox1.Checked = false;
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Search text that is blank or only whitespace is ignored.
			if(!textBox1.Text.Trim().Equals(string.Empty))
			{
				Common.ShowForm(this, new TAWeatherFindCityForm(textBox1.Text, weatherPanel));
				// The location label is read again from the panel after the search form returns,
				// and the search box is cleared.
				label1.Text = Resources.LocationLabel + " " + weatherPanel.LocationFriendlyName;
				textBox1.Text = string.Empty;
			}
		}
	}
}
