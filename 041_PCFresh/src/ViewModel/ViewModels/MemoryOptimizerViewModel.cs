using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using MemoryOptimizer;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PCFresh.ViewModel.ViewModels
{
    /// <summary>
    /// ViewModel that prepares the data for the graphic plot of the memory usage
    /// </summary>
    public class MemoryOptimizerViewModel : BaseViewModel
    {
        /// <summary>
        /// Boolean indicating, if the auto-optimizer is currently active
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Toggled only by ScheduleCleaner and read once from the controller in the constructor, so
        /// it mirrors IsScheduleActive and is not a switch of its own.
        /// </summary>
        public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }
        /// <summary>
        /// Controller for analysing the current usage of memory
        /// </summary>
        private MemoryOptimizerController memoryController;

        /// <summary>
        /// Variable for storing the total memory which can be used
        /// </summary>
        private string _totalMemory;
        /// <summary>
        /// Variable for getting the and setting the total memory
        /// </summary>
        public string TotalMemory
        {
            get
            {
                return _totalMemory;
            }
            set
            {
                SetProperty(ref _totalMemory, value);
            }
        }

        /// <summary>
        /// Timer that updates the chart every two seconds
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Variable for storing the plot model, containing informations about axis, title,...
        /// </summary>
        private PlotModel _plotModel;
        /// <summary>
        /// Variable for storing the line series, containing the informations aoubt the curve to plot
        /// </summary>
        public LineSeries LineSeries { get; set; }
        /// <summary>
        /// Value for the x-axis representing the current time
        /// </summary>
        private double xValue = 0;
        /// <summary>
        /// method calculating the fraction of the total memory which is used (in percent)
        /// </summary>
        /// <returns>the fraction of the used memory in percent as a double value</returns>
        private double CalculateConsumption()
        {
            // Plotted on the y axis, which is fixed to 0..100 in InitializePlotModel, so this is
            // taken as a percentage.
            return memoryController.getUtilization();
        }
        /// <summary>
        /// Variable for getting or setting the plot model, containing informations about axis, title,...
        /// </summary>
        public PlotModel PlotModel
        {
            get
            {
                return _plotModel;
            }
            set
            {
                SetProperty(ref _plotModel, value);
            }
        }
        /// <summary>
        /// method initializing the plot model
        /// </summary>
        private void InitializePlotModel()
        {
            // Must run before LoadInitData, which adds the line series to this model.
            PlotModel = new PlotModel();

            OxyColor axisColor = OxyColor.FromRgb(39, 172, 255);
            OxyColor titleColor = OxyColor.FromRgb(100, 0, 0);

            PlotModel.TitleColor = titleColor;
            PlotModel.TitleFontSize = 21;
            PlotModel.TitleFontWeight = 8;
            PlotModel.TitleHorizontalAlignment = TitleHorizontalAlignment.CenteredWithinPlotArea;
            PlotModel.TitleFont = "Arial";
            PlotModel.PlotAreaBorderThickness = new OxyThickness(0, 0, 0, 0);
            PlotModel.PlotAreaBorderColor = OxyColors.Transparent;

            var xAxis = new LinearAxis();
            xAxis.Position = AxisPosition.Bottom;
            xAxis.StartPosition = 0;
            xAxis.IsAxisVisible = false;
            xAxis.AxislineStyle = LineStyle.Dash;
            xAxis.AxislineThickness = 1;
            xAxis.TickStyle = TickStyle.Crossing;
            xAxis.AxislineColor = axisColor;
            xAxis.IsZoomEnabled = false;
            xAxis.IsPanEnabled = false;
            PlotModel.Axes.Add(xAxis);

            var yAxis = new LinearAxis();
            yAxis.IsAxisVisible = true;
            yAxis.AxislineStyle = LineStyle.Dash;
            yAxis.AxislineThickness = 1;
            yAxis.TickStyle = TickStyle.Crossing;
            yAxis.IsZoomEnabled = false;
            yAxis.IsPanEnabled = false;
            yAxis.StartPosition = 0;
            yAxis.Minimum = 0;
            // Fixed 0..100 range so the curve is drawn as a percentage of total memory; with
            // MajorStep 20 the ticks are 0, 20, 40, 60, 80 and 100.
            yAxis.Maximum = 100;
            yAxis.MajorStep = 20;
            yAxis.IntervalLength = 20;
            yAxis.AxisTickToLabelDistance = 4;
            yAxis.AxisTitleDistance = 8;
            // Resolved from the application resources, so Application.Current must exist when this
            // view model is built; a missing key gives a null title.
            yAxis.Title = Application.Current.FindResource("PCFresh.MinitoolsView.MemoryOptimization.UtilizationPercent") as string;
            yAxis.TitleFontSize = 21;
            yAxis.TitleFont = "Arial";
            PlotModel.Axes.Add(yAxis);

            // Zooms all axes by a factor of 2 around their current center after both axes are
            // added.
            PlotModel.ZoomAllAxes(2);
            PlotModel.IsLegendVisible = false;
        }

        /// <summary>
        /// method giving initial data to the dispayed plot model
        /// </summary>
        private void LoadInitData()
        {
            // The first point sits at x = 0; later points are appended by UpdateModel two units
            // apart.
            LineSeries = new LineSeries();
            LineSeries.StrokeThickness = 2;
            LineSeries.MarkerSize = 3;
            LineSeries.MarkerType = MarkerType.Star;
            LineSeries.CanTrackerInterpolatePoints = false;
            LineSeries.InterpolationAlgorithm = null;
            OxyColor axisColor = OxyColor.FromRgb(39, 172, 255);
            LineSeries.Color = axisColor;
            LineSeries.Points.Add(new DataPoint(xValue, CalculateConsumption()));
            PlotModel.Series.Add(LineSeries);
        }
        /// <summary>
        /// method updating the displayed plot model, called from the timer all two seconds
        /// </summary>
        public void UpdateModel()
        {
            // Advances by the timer period in seconds (2000 ms), so x counts seconds since
            // construction: the fifth tick is plotted at x = 10.
            xValue += 2;
            double consumption = CalculateConsumption();
            try
            {
                // Points are never removed, so the series grows by one point per tick for as long
                // as the view model lives.
                LineSeries.Points.Add(new DataPoint(xValue, consumption));
            }
            catch (IndexOutOfRangeException) { }
            // Passing true makes OxyPlot re-read the series data before it redraws.
            PlotModel.InvalidatePlot(true);
        }
        /// <summary>
        /// Variable for getting or setting the command to call when the "optimize now" button is pressed
        /// </summary>
        private RelayCommand _optimizeNowCommand;
        public RelayCommand OptimizeNowCommand
        {
            get
            {
                return _optimizeNowCommand;
            }
            set
            {
                SetProperty(ref _optimizeNowCommand, value);
            }
        }
        /// <summary>
        /// method for optimizing the memory
        /// </summary>
        /// <param name="param">command parameter</param>
        private void OptimizeNow(object param)
        {
            // Runs the clear synchronously on the caller's thread, which is the UI thread when
            // invoked by the button.
            memoryController.clearMemory();
        }
        /// <summary>
        /// Variable for getting or setting the intervall in which the memory is automatically optimized
        /// </summary>
        private uint _optimizingIntervall;
        public uint OptimizingIntervall
        {
            get
            {
                return _optimizingIntervall;
            }
            set
            {
                // Restarts the controller only when the value differs. The first assignment in the
                // constructor always differs from the initial 0, so it always triggers a restart.
                if (_optimizingIntervall != value)
                {
                    memoryController.restart(value);
                }
                SetProperty(ref _optimizingIntervall, value);
            }
        }
        /// <summary>
        /// Variable for getting or setting the list offering different time spans to auto optimize the memory
        /// </summary>
        private List<uint> _intervallOptions;
        public List<uint> IntervallOptions
        {
            get
            {
                return _intervallOptions;
            }
            set
            {
                SetProperty(ref _intervallOptions, value);
            }
        }
        /// <summary>
        /// Variable for getting or setting the command to call when the active toggle button is changed
        /// </summary>
        private RelayCommand _scheduledCleanerCommand;
        public RelayCommand ScheduledCleanerCommand
        {
            get
            {
                return _scheduledCleanerCommand;
            }
            set
            {
                SetProperty(ref _scheduledCleanerCommand, value);
            }
        }
        /// <summary>
        /// method for activating / deactivating the auto scheduler
        /// </summary>
        /// <param name="param">command parameter</param>
        private void ScheduleCleaner(object param)
        {
            // The controller's state decides the direction of the toggle, not IsActive, so the
            // button always flips the real schedule state.
            if (memoryController.IsScheduleActive)
            {
                memoryController.stopSchedule();
                IsActive = false;
            }
            else
            {
                // Starts the schedule with the currently selected option, which is in minutes as
                // listed in IntervallOptions.
                memoryController.setSchedule(OptimizingIntervall);
                IsActive = true;
            }
        }
        /// <summary>
        /// constructor initializing necessary values
        /// </summary>
        public MemoryOptimizerViewModel()
        {
            // Must be created first: the OptimizingIntervall setter below calls into this
            // controller.
            memoryController = new MemoryOptimizerController(AbstractApplication.AppInformation, AbstractApplication.Log);
            TotalMemory = memoryController.getTotalMemory() + " MB";
            // Options in minutes; the saved interval is matched against these values.
            IntervallOptions = new List<uint>{
                5, 10, 30, 60, 120
            };
            if (memoryController.IsScheduleActive)
            {
                // The controller reports milliseconds; dividing by 60000 gives minutes, for
                // example 600000 ms becomes 10. Integer division drops any remainder, and if no
                // option matches, OptimizingIntervall stays at its previous value.
                uint tmp = memoryController.getActiveInterval() / 60000;
                for (int i = 0; i < IntervallOptions.Count; i++)
                {
                    if (tmp == IntervallOptions[i])
                    {
                        OptimizingIntervall = IntervallOptions[i];
                    }
                }
            }
            else
            {
                OptimizingIntervall = IntervallOptions[0];
            }
            
            IsActive = memoryController.IsScheduleActive;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread,
            // every 2000 ms.
            timer = new System.Timers.Timer();
            timer.Interval = 2000;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
            InitializePlotModel();
            LoadInitData();
            OptimizeNowCommand = new RelayCommand(OptimizeNow);
            ScheduledCleanerCommand = new RelayCommand(ScheduleCleaner);
        }
        /// <summary>
        /// Destructor stopping the timer
        /// </summary>
        ~MemoryOptimizerViewModel()
        {
            // Runs on the finalizer thread once the view model has been collected; until then the
            // timer keeps raising Elapsed.
            timer.Stop();
        }
        /// <summary>
        /// Method that updates the chart every 2 seconds
        /// </summary>
        /// <param name="sender">the timer</param>
        /// <param name="e">event parameter for the timer</param>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Called on the timer's thread, so UpdateModel is handed to the UI thread's dispatcher.
            Application.Current?.Dispatcher.BeginInvoke(new Action(UpdateModel));
        }
    }
}
