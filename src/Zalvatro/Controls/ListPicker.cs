/*
 * A CheckBoxList whose ticks are given as values before binding. DataField sets one column as both
 * text and value, and assigning SelectedItems only stores the wanted values until DataBind ticks
 * the matching items. Reading SelectedItems returns whatever is ticked at that moment, so it does
 * not return the stored array.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Zalvatro.Controls
{
    /// <summary>
    /// 多选列表: 列出DataSource中DataField的值, 勾选SelectedItems中的项
    /// </summary>
    public class ListPicker : CheckBoxList
    {
        string[] selected = new string[0];

        public string DataField
        {
            get { return DataTextField; }
            set { DataTextField = value; DataValueField = value; }
        }

        public string[] SelectedItems
        {
            get
            {
                List<string> items = new List<string>();
                foreach (ListItem item in Items)
                {
                    if (item.Selected)
                    {
                        items.Add(item.Value);
                    }
                }
                return items.ToArray();
            }
            set { selected = value; }
        }

        public override void DataBind()
        {
            base.DataBind();
            foreach (ListItem item in Items)
            {
                // Matching is exact and case-sensitive, and stored values that have no item are
                // ignored; setting SelectedItems after DataBind takes effect only at the next
                // DataBind.
                item.Selected = Array.IndexOf(selected, item.Value) >= 0;
            }
        }
    }
}
