/*
 * Remembers which cabinet is chosen in a combo box and puts that choice back after the list is
 * reloaded. Save records the selected value as a code. Load is called after the items change; it
 * reselects the cabinet with that code, or falls back to the first entry.
 */
using System.Windows.Controls;
using System;
using CloudFileServer.Data;
using System.Collections.Generic;
using System.Linq;

namespace CloudFileServer.Lib
{
    class CabinetsManager
    {
        ComboBox comboCabinets;

        string SelectedCode { get; set; }

        public CabinetsManager(ComboBox comboCabinets)
        {
            this.ComboCabinets = comboCabinets;
        }

        private ComboBox ComboCabinets
        {
            get
            {
                return comboCabinets;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ComboCabinets");
                }
                comboCabinets = value;
            }
        }

        public void Save()
        {
            this.SelectedCode = this.ComboCabinets.SelectedValue as string;
        }

        public void Load()
        {
            // Only a List<CabinetData> source is handled; any other source leaves the selection as
            // it is.
            List<CabinetData> cabinets = this.ComboCabinets.ItemsSource as List<CabinetData>;
            if (cabinets != null)
            {
                CabinetData cabinet = cabinets.FirstOrDefault(c => c.Code == this.SelectedCode);
                if (cabinet != null)
                {
                    this.ComboCabinets.SelectedItem = cabinet;
                }
                else
                {
                    this.ComboCabinets.SelectedIndex = 0;
                }
            }
        }
    }
}
