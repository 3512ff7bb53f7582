using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// A drop-down list of check boxes over a DataTable: one box per row, showing the row's
/// DisplayMemberPath column, its value the SelectedValuePath column. The first row stands for
/// all rows ("Select All"). SelectedValues and SelectedDisplays hold the ticked rows other than
/// the first; the box shows their names. The XAML maps this class from the global namespace.
/// </summary>
public class MultiSelectComboBoxCtrl : UserControl
{
    private DataTable m_dataSource = null;
    private string m_displayMemberPath = "";
    private string m_selectedValuePath = "";
    private List<CheckBox> m_itemBoxes = new List<CheckBox>();

    public MultiSelectComboBoxCtrl()
    {
        PopBox = new ComboBox();
        PopBox.IsEditable = true;
        PopBox.IsReadOnly = true;
        PopBox.StaysOpenOnEdit = true;
        this.Content = PopBox;
    }

    /// <summary>
    /// The drop-down; its DropDownClosed tells that the selection may have changed.
    /// </summary>
    public ComboBox PopBox { get; private set; }

    public List<string> SelectedValues { get; } = new List<string>();

    public List<string> SelectedDisplays { get; } = new List<string>();

    public DataTable DataSource
    {
        get { return m_dataSource; }
        set { m_dataSource = value; FillItems(); }
    }

    public string DisplayMemberPath
    {
        get { return m_displayMemberPath; }
        set { m_displayMemberPath = value; FillItems(); }
    }

    public string SelectedValuePath
    {
        get { return m_selectedValuePath; }
        set { m_selectedValuePath = value; FillItems(); }
    }

    /// <summary>
    /// A click on a box, or a box standing for one (matched by its Tag, the row's value):
    /// the first row's box ticks or clears every box, another box ticks or clears its own and the
    /// first box follows whether all are ticked. Then the selection is read from the boxes.
    /// </summary>
    public void ckb_CobItem_Click(object sender, RoutedEventArgs e)
    {
        CheckBox clicked = sender as CheckBox;
        if (clicked == null || m_itemBoxes.Count == 0)
        {
            return;
        }
        bool isChecked = clicked.IsChecked == true;
        string value = Convert.ToString(clicked.Tag);
        if (value == Convert.ToString(m_itemBoxes[0].Tag))
        {
            foreach (CheckBox box in m_itemBoxes)
            {
                box.IsChecked = isChecked;
            }
        }
        else
        {
            CheckBox own = m_itemBoxes.Find(box => Convert.ToString(box.Tag) == value);
            if (own != null)
            {
                own.IsChecked = isChecked;
            }
            m_itemBoxes[0].IsChecked = m_itemBoxes.FindIndex(1, box => box.IsChecked != true) < 0;
        }

        SelectedValues.Clear();
        SelectedDisplays.Clear();
        for (int i = 1; i < m_itemBoxes.Count; i++)
        {
            if (m_itemBoxes[i].IsChecked == true)
            {
                SelectedValues.Add(Convert.ToString(m_itemBoxes[i].Tag));
                SelectedDisplays.Add(Convert.ToString(m_itemBoxes[i].Content));
            }
        }
        PopBox.Text = string.Join(",", SelectedDisplays);
    }

    /// <summary>
    /// One box per row, once the table and both column names are known; all start cleared.
    /// </summary>
    private void FillItems()
    {
        PopBox.Items.Clear();
        m_itemBoxes.Clear();
        SelectedValues.Clear();
        SelectedDisplays.Clear();
        PopBox.Text = "";
        if (m_dataSource == null || !m_dataSource.Columns.Contains(m_displayMemberPath) || !m_dataSource.Columns.Contains(m_selectedValuePath))
        {
            return;
        }
        foreach (DataRow row in m_dataSource.Rows)
        {
            CheckBox box = new CheckBox();
            box.Content = Convert.ToString(row[m_displayMemberPath]);
            box.Tag = Convert.ToString(row[m_selectedValuePath]);
            box.Click += ckb_CobItem_Click;
            m_itemBoxes.Add(box);
            PopBox.Items.Add(box);
        }
    }
}
