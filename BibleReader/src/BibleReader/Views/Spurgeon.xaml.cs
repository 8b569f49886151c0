/*
 * Shows a morning or evening daily reading for a chosen date. Date changes from the picker or the
 * previous/next buttons, and period changes from the radio buttons, all go through ShowReading.
 * ShowReading looks the reading up in a book database by month, day and period, then parses the
 * stored XAML. The currentDate and isMorning fields record what is on screen.
 */
using EasyScript;
using FileDbNs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using WpfUtils;

namespace BibleReader.Views
{
	public partial class Spurgeon
	{
		/// <summary>
		/// Starts at the default DateTime, so the first real date always differs and triggers a
		/// load.
		/// </summary>
		private DateTime currentDate;

		private bool isMorning;

		public Spurgeon()
		{
			this.isMorning = true;
			this.InitializeComponent();
		}

		private void Spurgeon_Loaded(object sender, RoutedEventArgs e)
		{
			this.RadMorning.IsChecked = this.isMorning;
			// Setting the picker raises SelectedDateChanged, which performs the first load.
			this.DisplayDate.SelectedDate = DateTime.Now.Date;
		}

		private void RadMorning_Checked(object sender, RoutedEventArgs e)
		{
			// Passes the current date, so only the period can differ.
			this.ShowReading(this.currentDate, true);
		}

		private void RadEvening_Checked(object sender, RoutedEventArgs e)
		{
			this.ShowReading(this.currentDate, false);
		}

		private void ShowReading(DateTime date, bool morning)
		{
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}
			try
			{
				if (date != this.currentDate || morning != this.isMorning)
				{
					FileDb db = null;
					try
					{
						// The fields are set before the lookup, so after a failed load the same
						// date and period are not queried again until one changes.
						this.isMorning = morning;
						this.currentDate = date;
						string period = Resources2.StringTable.Hm6EIAljY9(5154);
						if (morning)
						{
							period = Resources2.StringTable.Hm6EIAljY9(5160);
						}
						string dayKey = string.Format(Resources2.StringTable.Hm6EIAljY9(5166),
							this.currentDate.Month.ToString(Resources2.StringTable.Hm6EIAljY9(5188)),
							this.currentDate.Day.ToString(Resources2.StringTable.Hm6EIAljY9(5188)),
							period);
						db = BibleReader.Windows.MainFrm.Instance.OpenBookDatabase(Resources2.StringTable.Hm6EIAljY9(5196));
						string s = string.Format(Resources2.StringTable.Hm6EIAljY9(5216), dayKey);
						FilterExpressionGroup filter = FilterExpressionGroup.Parse(s);
						List<Record> list = db.SelectRecords(filter);
						// With no matching record, list[0] throws and the inner catch reports it.
						string xml = list[0][Resources2.StringTable.Hm6EIAljY9(2554)].ToString();
						this.DailyReaderDoc.Document = XamlReader.Parse(xml) as FlowDocument;
					}
					catch (Exception ex)
					{
						string caption = (ex.InnerException != null) ? ex.InnerException.Message : ex.Message;
						WpfMessageBox.Show(BibleReader.Windows.MainFrm.Instance, null, caption, WpfMessageBoxButtons.OK, WpfMessageBoxImage.Error);
					}
					finally
					{
						// Closes the database opened in this call, whether or not the load
						// succeeded.
						if (db != null)
						{
							db.Close();
						}
					}
				}
			}
			catch (Exception ex2)
			{
				WpfMessageBox.Show(BibleReader.Windows.MainFrm.Instance, null, ex2.Message, WpfMessageBoxButtons.OK, WpfMessageBoxImage.Error);
			}
		}

		private void BtnPrev_Click(object sender, RoutedEventArgs e)
		{
			// Moves only the picker; its SelectedDateChanged handler does the loading.
			this.DisplayDate.SelectedDate = this.currentDate.AddDays(-1);
		}

		private void BtnNext_Click(object sender, RoutedEventArgs e)
		{
			this.DisplayDate.SelectedDate = this.currentDate.AddDays(1);
		}

		private void DisplayDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			DateTime? selectedDate = this.DisplayDate.SelectedDate;
			// A cleared picker is ignored.
			if (selectedDate != null && selectedDate.Value != this.currentDate)
			{
				this.ShowReading(selectedDate.Value, this.RadMorning.IsChecked.Value);
			}
		}
	}
}
