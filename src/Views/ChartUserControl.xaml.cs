/*
 * Hosts a line chart of up to sixteen series over three value axes and an on/off chart of up to
 * six series, both sharing a time axis that follows the parent view model's data range.
 * SetParentViewModel subscribes to the view model; each sampling or label notification is queued
 * on the UI thread, where the view model builds point lists, CopyChartData merges them into the
 * observable collections, and ShowCharts runs ChartSetup and ChartBinding. The view model's
 * NeedChartRefresh flag decides whether the series are rebuilt or only extended. Scroll buttons
 * shift the loaded time window, and mouse clicks on the line chart place cursor A or B.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Dchecker.ViewModels;
using Dchecker.Models;

namespace Dchecker.Views
{
    /// <summary>
    /// ChartUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ChartUserControl : UserControl, IDisposable
    {
        //UIスレッド初期化用
        private TaskScheduler uiContext = TaskScheduler.FromCurrentSynchronizationContext();

        /// <summary>
        /// 親ウィンドウのViewModel
        /// </summary>
        private DataViewWindowViewModel parentVM
        {
            get;
            set;
        }

        /*-----------------------------------------------------------
         * データの受け渡し用構造体
         *-----------------------------------------------------------*/
        //線グラフのY軸数
        public const int YAxisMax = 3;

        //線グラフのY軸のインスタンス
        private LinearAxis[] linearAxis;

        //線グラフの最大データ数
        public const int LineSeriesMax = 16;

        //線グラフのデータ配列
        private LineSeries[] lineSeries;

        //ON/OFFグラフの最大データ数
        public const int OnOffSeriesMax = 6;

        //ON/OFFグラフのデータ配列
        private LineSeries[] onOffSeries;

        //線グラフの描画データ
        public List<ObservableCollectionEx<ChartPoint>> LineChartData = new List<ObservableCollectionEx<ChartPoint>>();

        //ON/Oグラフの描画データ
        public List<ObservableCollectionEx<ChartPoint>> OnOffChartData = new List<ObservableCollectionEx<ChartPoint>>();

        //更新中？
        private bool _updating = false;

        //UI用
        private double[] _SavedLineYAxis1Range = new double[2];
        private double[] _SavedLineYAxis2Range = new double[2];
        private double[] _SavedLineYAxis3Range = new double[2];
        private List<ObservableCollection<double>> _LineYAxisRange = new List<ObservableCollection<double>>();

        #region プロパティ（Yレンジ）
        /// <summary>
        /// Yレンジ
        /// </summary>
        public List<ObservableCollection<double>> LineYAxisRange
        {
            get
            {
                return _LineYAxisRange;
            }
            set
            {
                _LineYAxisRange = value;
            }
        }
        #endregion

        /*************************************************************
         * コンストラクタ
         *************************************************************/
        public ChartUserControl()
        {
            InitializeComponent();

            // Index i of lineSeries is bound to LineChartData[i] by ChartBinding, and index i of
            // onOffSeries to OnOffChartData[i]. The order of the XAML elements here therefore
            // fixes which data slot each series shows.
            linearAxis = new LinearAxis[YAxisMax] { LineYAxis1, LineYAxis2, LineYAxis3 };
            lineSeries = new LineSeries[LineSeriesMax]
            {
                LineSeries1, LineSeries2, LineSeries3, LineSeries4,
                LineSeries5, LineSeries6, LineSeries7, LineSeries8,
                LineSeries9, LineSeries10, LineSeries11, LineSeries12,
                LineSeries13, LineSeries14, LineSeries15, LineSeries16
            };
            onOffSeries = new LineSeries[OnOffSeriesMax]
            {
                SeriesA, SeriesB, SeriesC, SeriesD, SeriesE, SeriesF
            };
            // One collection per series slot is created up front, so both data lists always hold
            // exactly LineSeriesMax and OnOffSeriesMax entries until Dispose.
            for (int i = 0; i < LineSeriesMax; i++)
            {
                LineChartData.Add(new ObservableCollectionEx<ChartPoint>());
            }
            for (int i = 0; i < OnOffSeriesMax; i++)
            {
                OnOffChartData.Add(new ObservableCollectionEx<ChartPoint>());
            }
            for (int i = 0; i < YAxisMax; i++)
            {
                // Each of the three Y axes starts with a two-element range of 0 to 100.
                LineYAxisRange.Add(new ObservableCollection<double> { 0, 100 });
            }
        }
        
        /*************************************************************
         * デストラクタ相当
         *************************************************************/
        public void Dispose()
        {
            try
            {
                // Only references are dropped. Once parentVM is null, any later notification that
                // still reaches the handler returns at its null check.
                LineChart = null;
                OnOffChart = null;

                LineChartData = null;
                OnOffChartData = null;

                LineYAxisRange = null;

                parentVM = null;

            }
            catch (Exception ex)
            {
                
            }
        }

        /*************************************************************
         * 親ウィンドウのViewModelをセット
         *************************************************************/
        public void SetParentViewModel(DataViewWindowViewModel vm)
        {
            // Setting NeedChartRefresh makes the first notification after attaching do a full
            // rebuild, with item selection and series setup, instead of only appending samples.
            parentVM = vm;
            if (parentVM != null)
            {
                parentVM.NeedChartRefresh = true;
                parentVM.PropertyChanged += DataViewWindowViewModel_PropertyChanged;
            }
        }

        /*************************************************************
         * 親ウィンドウのViewModelの変更通知
         *************************************************************/
        /// <summary>
        /// New samples extend the charts; a pending refresh (new labels) rebuilds their series from
        /// the view model's chart data. Runs on the UI thread.
        /// </summary>
        public void DataViewWindowViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names cause work. Every other change notification from the
            // view model is ignored.
            if (parentVM == null || (e.PropertyName != "SamplingDataChanged" && e.PropertyName != "LabelDefineChanged"))
            {
                return;
            }
            // The body is queued on the UI scheduler captured at construction, not run inline.
            // Chart series and axes can then be touched safely, and several notifications run one
            // after another in queue order.
            Task.Factory.StartNew(() =>
            {
                // The flag is read once, so item selection, BuildChartData and ShowCharts all act
                // on the same decision even if the flag changes during this run.
                bool rebuild = parentVM.NeedChartRefresh;
                if (rebuild)
                {
                    parentVM.SelectAnalogAndDigitalData(LineSeriesMax, OnOffSeriesMax);
                }
                // The collections are only touched when BuildChartData reports success. ShowCharts
                // still runs either way, so the axis range can follow a new data range without new
                // points.
                if (parentVM.BuildChartData(LineSeriesMax, OnOffSeriesMax, rebuild))
                {
                    // "A" selects the sixteen line slots. Any other kind, here "D", selects the
                    // six on/off slots.
                    CopyChartData("A", parentVM.LineChartData);
                    CopyChartData("D", parentVM.OnOffChartData);
                }
                ShowCharts(rebuild);
                // Cleared only after the charts are shown, so later sample notifications just
                // extend the existing series until something sets the flag again.
                parentVM.NeedChartRefresh = false;
            }, CancellationToken.None, TaskCreationOptions.None, uiContext);
        }

        /*************************************************************
         * グラフの再接続
         *************************************************************/
        /// <summary>
        /// While another view (the map) is shown the series let go of their data.
        /// </summary>
        public void ReInstanceCharts(bool release)
        {
            // Releasing detaches every series from its collection. Passing false reattaches the
            // same collections, which keep their points in the meantime.
            ChartBinding(!release);
        }

        /*************************************************************
         * グラフのスクロール
         *************************************************************/
        /// <summary>
        /// LeftScrollButton shows the recorded range before the shown one, RightScrollButton the
        /// one after it.
        /// </summary>
        public void Button_MouseScrollButtonDown(object sender, RoutedEventArgs e)
        {
            // In online mode the window follows live data, so manual scrolling is ignored.
            if (parentVM == null || parentVM.ProcMode == DataViewWindowViewModel.PMode.ONLINE)
            {
                return;
            }
            DateTime start = FileIO.GetDateTime(parentVM.DataRangeStart);
            DateTime end = FileIO.GetDateTime(parentVM.DataRangeEnd);
            // The left button yields a negative span (start minus end), the right a positive one,
            // and both range ends move by it. A shown range of 10:00–10:30 becomes 09:30–10:00 on
            // the left button and 10:30–11:00 on the right.
            TimeSpan span = ((FrameworkElement)sender).Name == "LeftScrollButton" ? start - end : end - start;
            // The new window is only shown if the view model loads it successfully. Otherwise the
            // chart keeps its current range.
            if (parentVM.LoadSampDataList(FileIO.SafeDateTimeToTimeStampString(start + span), FileIO.SafeDateTimeToTimeStampString(end + span)))
            {
                parentVM.NeedChartRefresh = true;
                // Calls the handler directly with a name it accepts. Together with the flag set
                // above, this forces a full rebuild for the newly loaded data.
                DataViewWindowViewModel_PropertyChanged(this, new PropertyChangedEventArgs("LabelDefineChanged"));
            }
        }

        /*************************************************************
         * グラフと描画データの接続/切断
         *************************************************************/
        public void ChartBinding(bool binding)
        {
            // Unbinding clears ItemsSource on every series of both charts that has one, then
            // returns without touching the collections.
            if (!binding)
            {
                for (int i = 0; i < lineSeries.Length; i++)
                {
                    if (lineSeries[i].ItemsSource != null)
                    {
                        lineSeries[i].ItemsSource = null;
                    }
                }
                for (int i = 0; i < onOffSeries.Length; i++)
                {
                    if (onOffSeries[i].ItemsSource != null)
                    {
                        onOffSeries[i].ItemsSource = null;
                    }
                }
                return;
            }

            // Only series without a source are bound, so series that are already attached are not
            // reset or redrawn.
            for (int i = 0; i < lineSeries.Length; i++)
            {
                if (lineSeries[i].ItemsSource == null)
                {
                    lineSeries[i].ItemsSource = LineChartData[i];
                }
            }
            for (int i = 0; i < onOffSeries.Length; i++)
            {
                if (onOffSeries[i].ItemsSource == null)
                {
                    onOffSeries[i].ItemsSource = OnOffChartData[i];
                }
            }
        }

        /*************************************************************
         * グラフ描画領域の変更で呼び出し
         *************************************************************/
        public bool ShowCharts(bool rebuild = false)
        {
            // A non-rebuild call is dropped while a previous update is still pending, until the
            // idle callback below clears _updating. Rebuild calls always go through, so series
            // changes are never lost.
            if (!rebuild && _updating)
                return false;
            _updating = true;

            bool retval = false;

            // ChartSetup returns true whenever it completes, so success here means the axes were
            // adjusted without an exception escaping.
            if (ChartSetup(rebuild))
            {
                if (rebuild)
                {
                    // After a rebuild, any series that was detached, for example by
                    // ReInstanceCharts, gets reattached to its data slot.
                    ChartBinding(true);
                }

                retval = true;
            }

            //描画完了後にGC
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // At ApplicationIdle priority this runs only after pending layout and
                    // rendering have been processed, so _updating stays set for the whole redraw.
                    // The full forced collection follows once drawing is done.
                    _updating = false;
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                })
                , DispatcherPriority.ApplicationIdle);
            return retval;
        }

        /*************************************************************
         * ChartのSeries再構築
         *************************************************************/
        /// <summary>
        /// ChartのSeries再構成
        /// </summary>
        public bool ChartSetup(bool rebuild = false)
        {
            if (rebuild)
            {
                // Series are only reconfigured on a rebuild with a view model, a working sample
                // info and a graph setting. In every case the code below still adjusts the time
                // axes.
                if((parentVM != null) && (parentVM.WorkingSampInfo != null)
                    && (parentVM.WorkingSampInfo.GraphSetting != null))
                {
                    //線グラフ
                    for (int i = 0; i < parentVM.AnalogItems.Count && i < LineSeriesMax; i++)
                    {
                        // The loop stops at the smaller of the item count and the slot count.
                        // Slots beyond the item count keep whatever visibility they had.
                        var s = lineSeries[i];
                        if (s == null) continue;

                        var no = parentVM.AnalogItems[i];
                        // An empty or null item name hides its series slot. The series keeps its
                        // data binding.
                        if (string.IsNullOrEmpty(no))
                        {
                            s.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            //対象軸設定
                            int labelNo = -1;
                            // The first four characters of an item name are read as a number that
                            // picks its value axis; a name shorter than four characters makes
                            // Substring throw, and a non-numeric prefix leaves labelNo at 0.
                            int.TryParse(parentVM.AnalogItems[i].Substring(0, 4), out labelNo);

                            // If the parsed number appears in none of the three axis lists,
                            // lineAxis stays null and the series is given no dependent axis.
                            // YAxis1Items is checked first, so a number listed for several axes
                            // goes to the lowest one.
                            LinearAxis lineAxis = null;
                            if(parentVM.YAxis1Items.Contains(labelNo))    lineAxis = linearAxis[0];
                            else if(parentVM.YAxis2Items.Contains(labelNo))    lineAxis = linearAxis[1];
                            else if (parentVM.YAxis3Items.Contains(labelNo))    lineAxis = linearAxis[2];

                            // Changing the axis forces a Refresh of that series, so the assignment
                            // and redraw happen only when the axis really differs.
                            if (s.DependentRangeAxis != lineAxis)
                            {
                                s.DependentRangeAxis = lineAxis;
                                s.Refresh();
                            }

                            //凡例設定
                            if (s.ToolTip as string != parentVM.AnalogItems[i])
                            {
                                // The tooltip holds the item name and is compared as a string, so
                                // an unchanged name is not reassigned.
                                s.ToolTip = parentVM.AnalogItems[i].Clone();
                            }

                            //表示する
                            s.Visibility = Visibility.Visible;
                        }
                    }

                    //状態グラフ
                    for (int i = 0; i < parentVM.DigitalItems.Count && i < OnOffSeriesMax; i++)
                    {
                        // On/off series get no axis assignment. Only their visibility and tooltip
                        // follow DigitalItems, with the same empty-name and unchanged-tooltip
                        // rules as the line series.
                        var s = onOffSeries[i];
                        if (s == null) continue;

                        var no = parentVM.DigitalItems[i];
                        if (string.IsNullOrEmpty(no))
                        {
                            s.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            //凡例設定
                            if (s.ToolTip as string != parentVM.DigitalItems[i])
                            {
                                s.ToolTip = parentVM.DigitalItems[i].Clone();
                            }

                            //表示する
                            s.Visibility = Visibility.Visible;
                        }
                    }
                }
            }


            //グラフレンジ調整

            if (LineXAxis1.Minimum != FileIO.GetDateTime(parentVM.DataRangeStart) ||
                LineXAxis1.Maximum != FileIO.GetDateTime(parentVM.DataRangeEnd))
            {
                //範囲指定とチャートの位置が合わない場合調整する

                var dtStart = FileIO.GetDateTime(parentVM.DataRangeStart);
                var dtEnd = FileIO.GetDateTime(parentVM.DataRangeEnd);

                // The order of assignment keeps the minimum from passing the current maximum
                // during the change. With a shown range of 10:00–10:30 and a new range of
                // 11:00–11:30, the start is at or after the actual maximum, so the maximum moves
                // to 11:30 before the minimum moves to 11:00.
                if (DateTime.Compare(dtStart, LineXAxis1.ActualMaximum.Value) >= 0)
                {
                    //チャートの右端より大きいなら終端を調整してから、始端調整

                    try
                    {
                        // Each axis is compared before it is set, so an unchanged bound causes no
                        // axis update. The line and on/off time axes are kept equal.
                        if (LineXAxis1.Maximum != dtEnd) LineXAxis1.Maximum = dtEnd;
                        if (OnOffXAxis1.Maximum != dtEnd) OnOffXAxis1.Maximum = dtEnd;

                        if (LineXAxis1.Minimum != dtStart) LineXAxis1.Minimum = dtStart;
                        if (OnOffXAxis1.Minimum != dtStart) OnOffXAxis1.Minimum = dtStart;
                    }
                    catch (Exception ex)
                    {
                        
                    }
                }
                else
                {
                    //始端調整後に終端調整

                    try
                    {
                        // Here the new start lies before the current maximum, so moving the
                        // minimum first keeps min below max. For example, 10:00–10:30 to
                        // 09:00–09:30 sets the minimum to 09:00, then the maximum to 09:30.
                        if (LineXAxis1.Minimum != dtStart) LineXAxis1.Minimum = dtStart;
                        if (OnOffXAxis1.Minimum != dtStart) OnOffXAxis1.Minimum = dtStart;

                        if (LineXAxis1.Maximum != dtEnd) LineXAxis1.Maximum = dtEnd;
                        if (OnOffXAxis1.Maximum != dtEnd) OnOffXAxis1.Maximum = dtEnd;
                    }
                    catch (Exception ex)
                    {
                        
                    }

                }

            }

            return (true);
        }

        /*************************************************************
         * IsOpen完了時のデータ受け渡し用関数
         *************************************************************/
        public void CopyChartData(string chartKind, List<List<ChartPoint>> srcList)
        {
            // "A" picks the line data. Every other kind goes to the on/off data.
            List<ObservableCollectionEx<ChartPoint>> dst;
            if (chartKind == "A")
            {
                dst = LineChartData;
            }
            else
            {
                dst = OnOffChartData;
            }

            // Source lists past the slot count are ignored, as are slots past the number of source
            // lists. Those slots keep their old points.
            int maxSeries = chartKind == "A" ? LineSeriesMax : OnOffSeriesMax;
            for (int targetID = 0; targetID < srcList.Count && targetID < maxSeries; targetID++)
            {
                // All edits go through the object DelayNotifications returns and are bracketed by
                // its using block. Each of the three steps below gets its own block.
                using (var target = dst[targetID].DelayNotifications())
                {
                    // An empty source empties the slot completely and skips the merge.
                    if (srcList[targetID].Count == 0)
                    {
                        //配列が空の場合、対象グラフのデータを削除
                        target.Clear();
                        continue;
                    }
                }

                // The merge treats both lists as sorted by Key in ascending order. The source's
                // first and last keys are taken as the bounds of the new data.
                DateTime first = srcList[targetID][0].Key;
                DateTime last = srcList[targetID][srcList[targetID].Count - 1].Key;

                //対象グラフのデータで範囲外のデータを探して削除
                using (var target = dst[targetID].DelayNotifications())
                {
                    // Points older than the source's first key are removed from the front, and
                    // newer than its last key from the back. What remains is the overlap that both
                    // lists share.
                    while (target.Count > 0)
                    {
                        if (target[0].Key < first)
                        {
                            target.RemoveAt(0);
                        }
                        else
                        {
                            break;
                        }
                    }

                    while (target.Count > 0)
                    {
                        if (target[target.Count - 1].Key > last)
                        {
                            target.RemoveAt(target.Count - 1);
                        }
                        else
                        {
                            break;
                        }
                    }

                }


                // The bounds are re-read from the trimmed target. If it became empty, both are the
                // safe minimum date, so every later source point is appended in order.
                first = dst[targetID].Count > 0 ? dst[targetID][0].Key : FileIO.GetInstance().DateTime_SafeMinValue;
                last = dst[targetID].Count > 0 ? dst[targetID][dst[targetID].Count - 1].Key : FileIO.GetInstance().DateTime_SafeMinValue;

                //対象グラフのデータに無いデータを探して追加
                using (var target = dst[targetID].DelayNotifications())
                {
                    // Source points before the kept range are inserted at their own index, which
                    // keeps order because they all precede it. Points after it are appended, and
                    // points inside it are taken as already present. Target 10:01–10:03 merged
                    // with source 10:00–10:05 inserts 10:00 at index 0, skips 10:01–10:03, and
                    // appends 10:04 and 10:05.
                    for (int i = 0; i < srcList[targetID].Count; i++)
                    {
                        // Each point is cloned, so the chart collections hold their own instances,
                        // not those in the view model's lists.
                        ChartPoint c = srcList[targetID][i].Clone();

                        if (c.Key < first)
                        {
                            target.Insert(i, c);
                        }
                        else if (c.Key > last)
                        {
                            target.Add(c);
                        }
                    }
                }
            }
        }

        /********************************************************
         * チャート領域でマウス操作
         ********************************************************/
        private void LineChart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Cursors can only be placed when the view model is not in online mode.
            if(parentVM.ProcMode == DataViewWindowViewModel.PMode.ONLINE)
            {
                return;
            }

            var lineChart = (Chart)sender;
            IRangeAxis dateTimeAxis = LineXAxis1;

            // The click position is measured against the plot area found by name, so pixel X
            // matches the time axis scale. Without it the method returns.
            var plotarea = findDescendantWithName(lineChart, "ChartArea");
            if (plotarea == null) return;   //例外発生され続けるので、復帰できない場合はここでリターンしておく

            var p = e.GetPosition(plotarea);
            // Converts the horizontal pixel offset into a time on the line chart's time axis.
            IComparable clickedTime = dateTimeAxis.GetValueAtPosition(new UnitValue(p.X, System.Windows.Controls.DataVisualization.Unit.Pixels));
            var list = parentVM.SamplingDataList.Keys;

            //項目がないときのエラー回避
            if (list == null || list.Count == 0) return;

            //マウスが降られた時間列の位置を探す
            //実際のチャートの時間軸に対して細かすぎるカーソル線を引いてしまうので、
            //探索は遅くなるが、線引きのパフォーマンスなどを考えるとここでの遅延は許容
            int pos = 0;
            DateTime d = FileIO.GetInstance().DateTime_SafeMinValue;

            // Walks the sample keys from the last one back, skipping keys that compare after
            // DataRangeEnd as strings. It stops at the first sample whose time is at or before the
            // click, so the cursor snaps to the latest sample not later than the clicked time.
            for (pos = list.Count - 1; pos >= 0; pos--)
            {
                if (string.Compare(parentVM.DataRangeEnd, list[pos]) >= 0)
                {
                    d = FileIO.GetDateTime(list[pos]);
                    if (d <= (DateTime)clickedTime)
                    {
                        break;
                    }
                }
            }

            // A negative position means no sample lies at or before the click, for example a click
            // left of all data, so no cursor is placed.
            if (pos < 0)
            {
                return;
            }

            // The left button moves cursor A, and every other button moves cursor B. Both span the
            // view model's first Y axis range.
            if (e.ChangedButton == MouseButton.Left)
            {
                SetCursorParams(d, parentVM.LineYAxis1Range[0], parentVM.LineYAxis1Range[1], "A");
            }
            else
            {
                SetCursorParams(d, parentVM.LineYAxis1Range[0], parentVM.LineYAxis1Range[1], "B");
            }
        }

        /********************************************************
         * Charltキャンバス内でのUI要素探索
         ********************************************************/
        private static FrameworkElement findDescendantWithName(DependencyObject root, string name)
        {
            // Depth-first, pre-order search that returns the first element with the given name.
            // Each child is cast to FrameworkElement, so the searched tree must contain only such
            // elements.
            var childrenCount = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = (FrameworkElement)VisualTreeHelper.GetChild(root, i);
                if (child.Name == name)
                {
                    return child;
                }

                var descendant = findDescendantWithName(child, name);
                if (descendant != null)
                {
                    return descendant;
                }
            }
            return null;

        }

        /********************************************************
         * カーソル位置更新
         ********************************************************/
        public void SetCursorParams(DateTime dt, double min, double max, string target)
        {
            //座標点をつくる
            var pointsLine = new List<ChartPoint>();
            // Each cursor is a two-point vertical segment at the same time: on the line chart from
            // min to max, and on the on/off chart across that chart's actual Y range.
            var pointsDot = new List<ChartPoint>();

            //線グラフ
            pointsLine.Add(new ChartPoint(dt, min));
            pointsLine.Add(new ChartPoint(dt, max));

            //デジタルグラフ
            pointsDot.Add(new ChartPoint(dt, (double)OnOffYAxis1.ActualMinimum));
            pointsDot.Add(new ChartPoint(dt, (double)OnOffYAxis1.ActualMaximum));

            //カーソル表示
            try
            {
                // Any target other than "A" or "B" shows no cursor line, but its time string still
                // goes to CursorTimeBString through the else branch below.
                if(target == "A")
                {
                    LineCursorA.ItemsSource = pointsLine;
                    OnOffCursorA.ItemsSource = pointsDot;
                }
                else if(target == "B")
                {
                    LineCursorB.ItemsSource = pointsLine;
                    OnOffCursorB.ItemsSource = pointsDot;
                }

                //カーソル位置の時間を表示する
                string cursorTime = FileIO.SafeDateTimeToTimeStampString(dt, false);

                if (target == "A")
                {
                    parentVM.CursorTimeAString = cursorTime;
                }
                else
                {
                    parentVM.CursorTimeBString = cursorTime;
                }
            }
            catch(Exception ex)
            {
                var st = new StackTrace(new StackFrame(true));
                var err = Path.GetFileName(st.GetFrame(0).GetFileName());
                err = err + ":" + st.GetFrame(0).GetFileLineNumber().ToString() + " " + ex.Message;
            }
        }

        /// <summary>
        /// On every layout pass of the chart, the application-wide cursor override is cleared and
        /// the normal cursor shows again.
        /// </summary>
        private void Chart_LayoutUpdated(object sender, EventArgs e)
        {
            //メニュー操作用有効化
            Mouse.OverrideCursor = null;
        }
    }
}
