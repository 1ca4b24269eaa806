/*
 * Builds a grid of unit controls from a SamplingInfo and writes edits back into it.
 * LayoutAirconUnits fills the first row with a header, the outdoor unit and, in online mode, a
 * warning label. It then fills later rows with up to eight indoor units each, followed by boost
 * units that start on a fresh row. A text change in the map name box triggers the layout, and it
 * runs only while the first row is still empty. SetInputMode switches editing on or off for every
 * non-header unit control, and UpdateSamplingInfo copies model and location text back into the
 * SamplingInfo, matching indoor and boost units by address.
 */
using System.Windows.Controls;
using Models = Dchecker.Models;
using ViewModels = Dchecker.ViewModels;
using Properties = Dchecker.Properties;
using Media = System.Windows.Media;

namespace Dchecker.Views
{
    /// <summary>
    /// NetMapUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class NetMapUserControl : UserControl, System.IDisposable
    {
        /// <summary>
        /// Rows in display order: index 0 is the header and outdoor row, and indexes 1 to 27 hold
        /// indoor and boost rows, 28 rows in all, so units beyond the last row are not shown.
        /// </summary>
        private StackPanel[] panels;

        public NetMapUserControl()
        {
            InitializeComponent();
            panels = new StackPanel[] {
                HorizontalStackPanel1,HorizontalStackPanel2,HorizontalStackPanel3,HorizontalStackPanel4,HorizontalStackPanel5,
                HorizontalStackPanel6,HorizontalStackPanel7,HorizontalStackPanel8,HorizontalStackPanel9,HorizontalStackPanelA,
                HorizontalStackPanelB,HorizontalStackPanelC,HorizontalStackPanelD,HorizontalStackPanelE,HorizontalStackPanelF,
                HorizontalStackPanelG,HorizontalStackPanelH,HorizontalStackPanelI,HorizontalStackPanelJ,HorizontalStackPanelK,
                HorizontalStackPanelL,HorizontalStackPanelM,HorizontalStackPanelN,HorizontalStackPanelO,HorizontalStackPanelP,
                HorizontalStackPanelQ,HorizontalStackPanelR,HorizontalStackPanelS
            };
        }

        /// <summary>
        /// Dispose the instances.
        /// </summary>
        public void Dispose()
        {
            // After this, LayoutAirconUnits returns at once because it checks for a null array.
            panels = null;
        }

        private void TextBoxMapName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A DataContext of any other type gives null here, so no layout happens.
            var vm = this.DataContext as ViewModels.DataViewWindowViewModel;
            if (vm != null)
            {
                // Because the layout is guarded by the first-row check, repeated text changes
                // build the rows only once.
                LayoutAirconUnits(vm.WorkingSampInfo);
            }
        }

        /// <summary>
        /// Configure and add the Airconditioner unit userconrols on the windows.
        /// </summary>
        public void LayoutAirconUnits(Models.SamplingInfo si)
        {
            // Add the Label
            if (panels == null || si == null) {
                // Nothing is laid out without both rows and data.
                return;
            } else if (panels != null && panels[0].Children.Count > 0) { 
                // Rows are never cleared here, so a later call with a different SamplingInfo does
                // not change what is shown.
                return; // Already UI is initialized. 
            }

            panels[0].Children.Add(new AirconUnitUserControl(AirconUnitUserControl.Mode.HEADER));

            // Outdoor Unit
            var OU = new AirconUnitUserControl(AirconUnitUserControl.Mode.OU);
            OU.TextBoxModel.Text = si.OutdoorUnitModel;
            OU.TextBoxLocation.Text = si.OutdoorUnitLoc;
            panels[0].Children.Add(OU);

            // In online processing mode a red warning label follows the outdoor unit on the first
            // row.
            if ((this.DataContext as ViewModels.DataViewWindowViewModel).ProcMode == ViewModels.DataViewWindowViewModel.PMode.ONLINE)
            {
                Label lbl = new Label();
                lbl.Content = Properties.Resources.MsgDVMapWarning;
                lbl.Foreground = Media.Brushes.Red;
                lbl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                lbl.Margin = new System.Windows.Thickness(20, 0, 0, 0);
                panels[0].Children.Add(lbl);
            }

            // Indoor Units
            int counter = 0;
            int pIdx = 1;
            // Example of wrapping: with 20 indoor units, rows 1 and 2 get eight each and row 3
            // gets four, so counter ends at 4 and boost units begin on row 4.
            for (int i = 0; i < si.IndoorUnitNum; i++)
            {
                // Indoor units that would fall past the last row are dropped.
                if (pIdx >= panels.Length) { break; }
                // Each row gets a header control as its first child, added only while the row is
                // still empty; the header does not count toward the eight units.
                if (panels[pIdx].Children.Count == 0) 
                {
                    panels[pIdx].Children.Add(new AirconUnitUserControl(AirconUnitUserControl.Mode.HEADER));
                }
                var unit = new AirconUnitUserControl(AirconUnitUserControl.Mode.IU);

                // The address, model and location lists may be null or shorter than the unit
                // count; a missing entry leaves that text box empty.
                if (si.IndoorUnitAdr != null && i < si.IndoorUnitAdr.Count)
                {
                    unit.TextBoxAddress.Text = si.IndoorUnitAdr[i].ToString();
                }

                if (si.IndoorUnitModel != null && i < si.IndoorUnitModel.Count)
                {
                    unit.TextBoxModel.Text = si.IndoorUnitModel[i];
                };
                if (si.IndoorUnitLoc != null && i < si.IndoorUnitLoc.Count)
                {
                    unit.TextBoxLocation.Text = si.IndoorUnitLoc[i];
                };
                
                panels[pIdx].Children.Add(unit);
                counter++;

                // After eight units the next row is used.
                if (counter >= 8) { pIdx++; counter = 0; }
            }

            // Boost Units start on a row of their own, after a partly filled indoor row.
            if (counter > 0) { pIdx++; counter = 0; }
            for (int i = 0; i < si.BoostUnitNum; i++)
            {
                // Boost units past the last row are dropped, which can happen when indoor units
                // already used every row.
                if (pIdx >= panels.Length) { break; };
                if (panels[pIdx].Children.Count == 0)
                {
                    panels[pIdx].Children.Add(new AirconUnitUserControl(AirconUnitUserControl.Mode.HEADER));
                }
                var unit = new AirconUnitUserControl(AirconUnitUserControl.Mode.BU);

                if (si.BoostUnitAdr != null && i < si.BoostUnitAdr.Count)
                {
                    unit.TextBoxAddress.Text = si.BoostUnitAdr[i].ToString();
                };
                if (si.BoostUnitModel != null && i < si.BoostUnitModel.Count)
                {
                    unit.TextBoxModel.Text = si.BoostUnitModel[i];
                };
                if (si.BoostUnitLoc != null && i < si.BoostUnitLoc.Count)
                {
                    unit.TextBoxLocation.Text = si.BoostUnitLoc[i];
                };
                panels[pIdx].Children.Add(unit);

                counter++;

                if (counter >= 8) { pIdx++; counter = 0; }
            }
        }

        /// <summary>
        /// Set the editable mode or non-editable mode. Mode == true:Editable, mode == false:Non-editable
        /// </summary>
        public void SetInputMode(bool mode)
        {
            // Header controls are left alone, and children that are not unit controls, such as the
            // warning label, are skipped.
            foreach (var panel in panels) {
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    if (panel.Children[i] is AirconUnitUserControl)
                    {
                        var uc = (AirconUnitUserControl)panel.Children[i];
                        if (uc.UnitMode != AirconUnitUserControl.Mode.HEADER)
                        {
                            uc.Editable(mode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the sampling information
        /// </summary>
        public Models.SamplingInfo UpdateSamplingInfo(Models.SamplingInfo si)
        {
            foreach (var panel in panels) {
                for (int i = 0; i < panel.Children.Count; i++)
                {
                    if (panel.Children[i] is AirconUnitUserControl)
                    {
                        var uc = (AirconUnitUserControl)panel.Children[i];
                        int address = -1;
                        // A blank address (the address list was shorter than the unit count)
                        // stays -1, so that unit is skipped below.
                        if (!int.TryParse(uc.TextBoxAddress.Text, out address)) address = -1;

                        // The outdoor unit needs no address, because its text goes straight into
                        // the single outdoor fields.
                        if (uc.UnitMode == AirconUnitUserControl.Mode.OU)
                        {
                            si.OutdoorUnitModel = uc.TextBoxModel.Text;
                            si.OutdoorUnitLoc = uc.TextBoxLocation.Text;
                        }
                        else if (uc.UnitMode == AirconUnitUserControl.Mode.IU)
                        {
                            if (address != -1)
                            {
                                // The parsed address, cast to byte, is looked up in the address
                                // list, and the same index is written in the model and location
                                // lists, which relies on those lists lining up with the address
                                // list as used in the layout; for example, address 12 found at
                                // position 3 updates IndoorUnitModel[3] and IndoorUnitLoc[3].
                                int idx = si.IndoorUnitAdr.IndexOf((byte)address);
                                si.IndoorUnitModel[idx] = uc.TextBoxModel.Text;
                                si.IndoorUnitLoc[idx] = uc.TextBoxLocation.Text;
                            }
                        }
                        else if (uc.UnitMode == AirconUnitUserControl.Mode.BU)
                        {
                            if (address != -1)
                            {
                                // Boost units follow the same address-to-index matching against
                                // their own three lists.
                                int idx = si.BoostUnitAdr.IndexOf((byte)address);
                                si.BoostUnitModel[idx] = uc.TextBoxModel.Text;
                                si.BoostUnitLoc[idx] = uc.TextBoxLocation.Text;
                            }
                        }
                    }
                }
            }
            // The SamplingInfo that was passed in is changed in place and returned.
            return si;
        }
    }
}
