namespace TitaniumAlloy
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// About form.
	/// </summary>
	internal partial class AboutForm : Form
	{
		/// <summary>
		/// Create an about form.
		/// </summary>
		public AboutForm()
		{
			InitializeComponent();
			// This must run after InitializeComponent, which creates label1 and menuItem1 with
			// placeholder text.
			this.label1.Text = Resources.Credit;
			this.menuItem1.Text = Resources.CloseMenuItem;
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
