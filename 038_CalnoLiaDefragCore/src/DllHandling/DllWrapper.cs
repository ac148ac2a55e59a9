/*
 * Drives a native defragmentation library through P/Invoke, keeping one native context pointer in
 * static state. Defragment creates or reuses that context, attaches the window handle stored by
 * AttachWindow, and then blocks inside MydRunCommandline while a script runs. During the run two
 * 2-second timers poll statistics, via macro text replacement, and the disk map, in chunks of
 * 10000 entries, and publish both through static events. Pause, Resume and Stop act on the same
 * context from other threads; defragdlllock serializes those native calls. When the run ends, the
 * finally block publishes final statistics, waits, frees the context and resets the flags so a
 * later run can start again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Threading;
using AbLog;
using CalnoLia.DefragCore.DllHandling;
using Timer = System.Timers.Timer;

namespace CalnoLia.DefragCore.DllHandling
{
  /// <summary>
  /// One disk-map entry as filled in by GetDiskMap: a flag byte, a cluster number and a size. The
  /// fields are marshalled in declaration order.
  /// </summary>
  public struct DiskmapDrawStruct
  {
    [MarshalAs(UnmanagedType.U1)]
    public byte Flags;

    [MarshalAs(UnmanagedType.U8)]
    public ulong Lcn;

    [MarshalAs(UnmanagedType.U8)]
    public ulong Size;
  }

  /// <summary>
  /// SizeConst = 1 makes the marshaller carry exactly one FragmentArrayStruct, whatever
  /// FragmentedArrayCount says.
  /// </summary>
  public struct ItemDrawStruct
  {
    [MarshalAs(UnmanagedType.U4)]
    public uint Color;

    [MarshalAs(UnmanagedType.U8)]
    public ulong FragmentedArrayCount;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
    public FragmentArrayStruct[] FragmentedArray;
  }

  public struct FragmentArrayStruct
  {
    [MarshalAs(UnmanagedType.U8)]
    public ulong lcn;

    [MarshalAs(UnmanagedType.U8)]
    public ulong size;
  }

  public class DllWrapper
  {
    internal delegate void DefragStatisticsCreated(DefragStatistics ds);

    internal delegate void DefragStarted();

    internal delegate void DefragStopped();

    internal delegate void DefragPaused();

    internal delegate void DefragResumed();

    internal delegate void DefragFinished();

    internal delegate void ClustermapGenerated(DiskmapDrawStruct[] clusterMaps);

    /// <summary>
    /// These events are static, so every subscriber sees every run. They are raised from timer
    /// thread-pool threads, from the Defragment thread and from the Stop thread, not from one fixed
    /// UI thread.
    /// </summary>
    internal static event DefragStatisticsCreated defragStatisticsCreated;

    internal static event ClustermapGenerated clusterMapGenerated;

    internal static event DefragStarted defragStarted;

    internal static event DefragStopped defragStopped;

    internal static event DefragPaused defragPaused;

    internal static event DefragResumed defragResumed;

    internal static event DefragFinished defragFinished;

    /// <summary>
    /// These three statics are written only by CalculateClustersCount; the methods there shadow
    /// them with locals of the same name.
    /// </summary>
    protected static ulong totalBytes;
    protected static ulong bytesPerCluster;
    protected static ulong clustersCount;

    /// <summary>
    /// Guards Init so only one native context exists; Defragment's cleanup clears it so the next
    /// Init creates a new context.
    /// </summary>
    private static bool _initExceuted;
    /// <summary>
    /// Holds the toggle state for Pause: true while paused through that method.
    /// </summary>
    private static bool _pausedSwitch;
    /// <summary>
    /// The native context returned by MydInit. IntPtr.Zero means there is no context, and most
    /// wrappers return early in that case.
    /// </summary>
    private static IntPtr _ptr;

    private static IntPtr _windowHandle;
    /// <summary>
    /// One instance per run, replaced at the start of Defragment and then mutated in place. Every
    /// event passes the same reference, so subscribers hold a live object.
    /// </summary>
    private static DefragStatistics defragStatistics;

    protected IntPtr ContextStruct { get { return _ptr; } }


    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern IntPtr DisplayHelloFromDLL([MarshalAs(UnmanagedType.LPTStr)] string Value);

    /// <summary>
    /// Returns the context handle that every other Myd import takes as its first argument.
    /// </summary>
    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern IntPtr MydInit();


    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern bool MydRunCommandline(IntPtr contextStruct,
      [MarshalAs(UnmanagedType.LPTStr)] string commandLine);


    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern void MydAttachWindow(IntPtr ContextStruct, IntPtr WindowHandle);


    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern void MydCleanup(IntPtr ContextStruct);


    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern int MydMessage(IntPtr ContextStruct, [MarshalAs(UnmanagedType.U4)] uint Msg);


    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern int MydStop(IntPtr ContextStruct, int timeout);


    /// <summary>
    /// Pause passes ulong.MaxValue to suspend; Pause and Resume pass 0 to continue.
    /// </summary>
    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern int MydPause(IntPtr ContextStruct, ulong untiltime);


    //
    // Zusammenfassung:
    //     Ersetzt die Macros durch entsprechende Werte in Input. Das MYDefrag Object muss
    //     mit einem DLLMydInit initialisiert sein! Das ersetzte Macro wird in den Output
    //     Parameter geschrieben. Es müssen OutputLength Bytes für Output reserviert sein.
    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern void MydReplaceMacros(IntPtr ContextStruct,
      [MarshalAs(UnmanagedType.LPTStr)] string Input,
      [MarshalAs(UnmanagedType.LPTStr)] string Output,
      int OutputLength);


    //
    // Zusammenfassung:
    //     Gibt die Info für ein bestimmtes Feld zurück. Das erste Byte hat folgende Werte:
    //     $04: Normal Cluster $01,$02: Defrag select $03: Free $06: Bad sector $07,$08,$09,$0A:
    //     MFT/Metadata $10,$11,$12: Systemfiles $13: Pagefile
    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern IntPtr MydGetDiskmapArray(IntPtr ContextStruct, ulong MinLcn, ulong MaxLcn);


    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    protected static extern int MydSetRefreshDiskMap(IntPtr ContextStruct, long NewValue);


    //
    // Zusammenfassung:
    //     Zugriff für die C#-Version die MydGetDiskmapArray abwandelt. Nur explizite StartLcn
    //     struct GetDiskmap_type GetDiskmap(ULONG_PTR Context, struct GetDiskMap_type GetDiskmap)/*
    //     DISKMAP_type GetDiskmap(struct GetDiskmap_type GetDiskmap);
    [DllImport("defrag.dll")]
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U8)]
    private static extern ulong GetDiskMap(IntPtr ContextStruct, IntPtr array, [MarshalAs(UnmanagedType.U8)] ulong ArraySize, [MarshalAs(UnmanagedType.U8)] ulong StartLcn);

    /// <summary>
    /// Serializes the native calls for macro replacement, pause, stop and cleanup. GetDiskMap and
    /// MydRunCommandline are not called under this lock.
    /// </summary>
    private static readonly object defragdlllock = new object();
    /// <summary>
    /// True only from just before the blocking run call until the finally block. The polling
    /// methods do nothing while it is false.
    /// </summary>
    private static bool started = false;
    /// <summary>
    /// Taken by RefreshStatistics, by the final refresh in Defragment and by GetStatistics, so a
    /// statistics update and a read do not overlap.
    /// </summary>
    private static readonly object SyncLock = new object();
    /// <summary>
    /// Both timers fire every 2000 ms on thread-pool threads. They keep firing until they are
    /// stopped.
    /// </summary>
    private static readonly Timer TimerStatistics = new Timer(2000);
    private static readonly Timer timerMap = new Timer(2000);
    /// <summary>
    /// Per-zone progress, keyed by the zone number the library reports; Defragment replaces it at
    /// the start of each run.
    /// </summary>
    private static Dictionary<int, ProgressClass> _progessInZones = new Dictionary<int, ProgressClass>();


    /// <summary>
    /// Creates the native context once and passes 1 to MydSetRefreshDiskMap right after creation.
    /// </summary>
    private static void Init()
    {
      if (_initExceuted) return;
      _ptr = MydInit();

      MydSetRefreshDiskMap(_ptr, 1);
      _initExceuted = true;
    }

    private static readonly object syncLock = new object();
    /// <summary>
    /// Taken with a timeout in RefreshClusterMap, so overlapping timer ticks do not read the disk
    /// map at the same time.
    /// </summary>
    private static readonly object syncLock2 = new object();

    private static void RefreshClusterMap(object sender, ElapsedEventArgs e)
    {
      //this may be invoked mulitple times, in that case this call is rejected
      if (!Monitor.TryEnter(syncLock2, 100)) return;
      // This early return must release syncLock2 itself, because it comes before the try block.
      if (!started)
      {
        Monitor.Exit(syncLock2);
        return;
      }

      try
      {
        GetClustermapData();
      }
      catch (Exception ex)
      {
        Log.Instance.Error(ex.StackTrace, ex);
      }


      //release Mutex object to free for further calls
      Monitor.Exit(syncLock2);
    }

    /// <summary>
    /// Reads the whole map in chunks through one pinned buffer of 10000 entries. Each GetDiskMap
    /// call returns how many entries it wrote, and the running total is passed as StartLcn for the
    /// next call. Example with 23500 entries: calls return 10000, 10000 and 3500. The first two
    /// raise the event with the full buffer; the last is copied into an array of 3500. If the total
    /// is an exact multiple of 10000, the next call returns 0 and no final event is raised.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    private static void GetClustermapData()
    {
      var handle = default(GCHandle);
      //divide calls into plwz n smaller steps to avoid handle corrupted exceptions
      try
      {
        // Every slot is preset to Flags 1 with a zero cluster number and size before the native
        // side fills it.
        var dmaps = new DiskmapDrawStruct[10000];
        for (var i = 0; i < dmaps.Length; i++)
        {
          dmaps[i] = new DiskmapDrawStruct
                       {
                         Flags = 1,
                         Lcn = 0,
                         Size = 0
                       };
        }
        // Pinned so the native code writes to a fixed address. The finally block frees the handle
        // on every exit, including the early returns.
        handle = GCHandle.Alloc(dmaps, GCHandleType.Pinned);
        var ptr = Marshal.UnsafeAddrOfPinnedArrayElement(dmaps, 0);
        var step = (ulong)dmaps.Length;
        ulong offset = 0;
        ulong got;
        do
        {
          // Checked before each chunk, so a stop or cleanup ends the loop between native calls.
          if(!started || _ptr == IntPtr.Zero) return;
          got = GetDiskMap(_ptr, ptr, step, offset);
          if (got == 0) return;

          offset += got;
          // Handlers receive the reused buffer itself. The next GetDiskMap call overwrites it, so
          // a subscriber that keeps the array must copy it.
          if (clusterMapGenerated != null && got == 10000) clusterMapGenerated(dmaps);
        } while (got == 10000);

        if (got < 0 || got > 10000) return;
        var dm = new DiskmapDrawStruct[got];
        for (var i = 0; i < dm.Length; i++)
        {
          dm[i] = dmaps[i];
        }
        clusterMapGenerated(dm);

        ptr = IntPtr.Zero;

      }
      catch (Exception e)
      {
        Log.Instance.Error("GetClusterMapData: " + e);
      }
      finally
      {
        if (handle.IsAllocated) handle.Free();
      }
    }
    private static bool eventsRegistered = false;
    /// <summary>
    /// The timers are static, so subscribing on every run would attach duplicate handlers.
    /// </summary>
    private static void registerEvents()
    {
      //register the events once
      if(eventsRegistered) return;
      TimerStatistics.Elapsed += RefreshStatistics;
      timerMap.Elapsed += RefreshClusterMap;
      eventsRegistered = true;
    }
    private static bool defragging = false;
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    internal static void Defragment(string scriptName, DefragStrategies defragStrategy)
    {
      //just one defragmentation per time.
      if(defragging) return;
      defragging = true;
      _progessInZones = new Dictionary<int, ProgressClass>();
      // MinFragmentedClusters starts at long.MaxValue so that any real value is smaller; the other
      // counters start at 0.
      defragStatistics = new DefragStatistics
                           {
                             DefragStrategy = defragStrategy,
                             FilesAnalyzedTotal = 0,
                             FilesCountTotal = 0,
                             FilesFragmentedAtDefragStart = 0,
                             FilesFragmentedTotal = 0,
                             FilesUnfragmentedTotal = 0,
                             MaxFragmentedClusters = 0,
                             MinFragmentedClusters = long.MaxValue,
                             StartTime = DateTime.Now,
                             WorkingOnFile = false,
                             Initial = true,
                          
                           };
      // Subscribers get the fresh object once with Initial true. Later events carry Initial false.
      defragStatisticsCreated(defragStatistics);
      defragStatistics.Initial = false;
      registerEvents();
      try
      {
        Init();

        // Uses the handle stored by AttachWindow; if AttachWindow was never called this is
        // IntPtr.Zero.
        MydAttachWindow(_ptr, _windowHandle);
        var relpath = scriptName;
        // For a scriptName of Defrag.txt this builds -r "Defrag.txt".
        var commandLine = "-r " + "\"" + relpath + "\"";

        TimerStatistics.Start();
        timerMap.Start();
        // Raises defragStarted 2 seconds after launch, independent of how long the blocking run
        // takes.
        var t = new Thread(()=>
                             {
                               Thread.Sleep(2000);
                               defragStarted();
                             });

        t.Start();

        // Set only now, so the timer ticks that come before the run begins do no work.
        started = true;
        //blocking call, returns when defragmentation has been finished
        MydRunCommandline(_ptr, commandLine);


        Console.Out.WriteLine("thread ended");
      }
      catch (Exception e)
      {
        Log.Instance.Error("Error:", e);
      }
      finally
      {

        // The timers are stopped before the last refresh, so no tick runs alongside it.
        TimerStatistics.Stop();
        timerMap.Stop();
        //stop refreshing the statistics 

        lock(SyncLock)
        {
       
            
            // SyncLock is already held by this thread, and Monitor is re-entrant, so the TryEnter
            // inside succeeds. started is still true here, which lets this final refresh read the
            // library before the next line clears the flag.
            RefreshStatistics(null, null);
            
        }
      

        started = false;
        if (defragStopped != null)
        {
          if (Dispatcher.CurrentDispatcher.CheckAccess())
            Dispatcher.CurrentDispatcher.Invoke(() => defragStopped());
          else
            defragStopped();
        }

        Thread.Sleep(5000);
        //clean up, release occupied ressource, kill reusable object with a "finalizing" call to dll
        //do not clean up too early, otherwise Access Violation
        lock (defragdlllock)
        {
          Debug.Assert(_ptr != null);
          try
          {
            MydCleanup(_ptr);
          }
          catch (Exception)
          {

          }
        }
        // Zeroing the pointer makes Stop, ReplaceMacros and the polling methods return early from
        // now on.
        _ptr = IntPtr.Zero;
        GC.Collect();
   
        // With these cleared, the next AttachWindow or Defragment creates a new context and a new
        // run may start.
        _initExceuted = false;
        defragging = false;
        if (defragFinished != null)
        {
          if (Dispatcher.CurrentDispatcher.CheckAccess())
            Dispatcher.CurrentDispatcher.Invoke(() => defragFinished());
          else
            defragFinished();
        }
      }
    }

    private static void WorkingOnFile(string message)
    {
      defragStatistics.WorkingOnFile = true;
    }

    /// <summary>
    /// SetProgressInZone runs before FillStatisticsObject, so it works with the values read on the
    /// previous tick. On the first tick FilesCountTotal is still 0, so it returns at once.
    /// </summary>
    private static void RefreshStatistics(object sender, ElapsedEventArgs e)
    {

       //this may be invoked mulitple times, in that case this call is rejected

      if (!Monitor.TryEnter(SyncLock, 100)) return;

      try
      {
        // A return inside try still passes through the finally block, so the monitor is released.
        if(!started || _ptr == IntPtr.Zero) return;
        SetProgressInZone();

        FillStatisticsObject();
        //refresh statistics to UI
        if (defragStatisticsCreated != null)
        {
          // Progress is computed only when a subscriber is attached.
          defragStatistics.Progress = GetOverallProgressByZones();
          defragStatisticsCreated(defragStatistics);
        }
      }
      catch (Exception ex)
      {
        Log.Instance.Error("Error:", ex);
      }
      finally
      {
        //release Mutex object to free for further calls
        Monitor.Exit(SyncLock);
      }
    }

    /// <summary>
    /// Each counter is fetched as macro text. Null characters are removed, and '.' and ',' are
    /// stripped as group separators before parsing; for example 1.234.567 becomes 1234567. A failed
    /// parse leaves the previous value in place.
    /// </summary>
    private static void FillStatisticsObject()
    {
      if (!started || _ptr == IntPtr.Zero) return;
      var fileCountAnalyzed = ReplaceMacros("!FILES220N!").Replace("\0", "");
      fileCountAnalyzed = fileCountAnalyzed.Replace(".", "");
      fileCountAnalyzed = fileCountAnalyzed.Replace(",", "");
      var fileAnalyzed = 0;

      if (int.TryParse(fileCountAnalyzed, out fileAnalyzed))
      {
        defragStatistics.FilesAnalyzedTotal = defragStatistics.FilesCountTotal = fileAnalyzed;
      }

      var fileCountFragmented = ReplaceMacros("!FILES210N!").Replace("\0", "");
      fileCountFragmented = fileCountFragmented.Replace(".", "");
      fileCountFragmented = fileCountFragmented.Replace(",", "");
      var fcf = 0;

      if (int.TryParse(fileCountFragmented, out fcf))
      {
        defragStatistics.FilesFragmentedTotal = fcf;

        // Keeps the largest fragmented count seen during the run.
        if (fcf > defragStatistics.FilesFragmentedAtDefragStart)
          defragStatistics.FilesFragmentedAtDefragStart = fcf;
      }


      var sFilesCountUnfragmented = ReplaceMacros("!FILES200N!").Replace("\0", "");
      sFilesCountUnfragmented = sFilesCountUnfragmented.Replace(".", "");
      sFilesCountUnfragmented = sFilesCountUnfragmented.Replace(",", "");
      var fcuf = 0;

      if (int.TryParse(sFilesCountUnfragmented, out fcuf))
      {
        defragStatistics.FilesUnfragmentedTotal = fcuf;

      }


      // Zone number and zone count are parsed without stripping separators.
      var sZoneNumber = ReplaceMacros("!ZoneNumber!").Replace("\0", "");
      var zoneNumber = 0;
      if (int.TryParse(sZoneNumber, out zoneNumber))
      {
        defragStatistics.CurrentZoneNumber = zoneNumber;
      }

      var sZoneCount = ReplaceMacros("!ZoneCount!").Replace("\0", "");
      var zoneCount = 0;
      if (int.TryParse(sZoneCount, out zoneCount))
      {
        defragStatistics.zoneCount = zoneCount;
      }

      var sFilesInZone = ReplaceMacros("!ZONE220N!").Replace("\0", "");
      sFilesInZone = sFilesInZone.Replace(".", "");
      sFilesInZone = sFilesInZone.Replace(",", "");
      // Trimmed before the --- check, so padding does not stop the match.
      sFilesInZone = sFilesInZone.Trim();
      var fiz = 0f;

      //ZONE220 - eine Zahl mit Punkten dazwischen, mit dem Namen des letzten Files in der Zone, schätzen wir einfachheitshalber da auf die 200? wieviel andere Sachen fragmentiert wurden
      if (sFilesInZone != "---" && float.TryParse(sFilesInZone, NumberStyles.Float, CultureInfo.CurrentCulture, out fiz))
      {
        defragStatistics.FilesInCurrentZone = fiz;
      }



      var sProgressInCurrentZone = ReplaceMacros("!ProgressPercentage!").Replace("\0", "");
      var pic = 0f;

      if (float.TryParse(sProgressInCurrentZone, NumberStyles.Float, CultureInfo.CurrentCulture, out pic))
      {
        defragStatistics.ProgressInCurrentZone = pic;
      }

      defragStatistics.FilesFragmentedAtDefragStart = 0;

      //update overall progress
      if (defragStatistics.FilesFragmentedAtDefragStart > 0)
        defragStatistics.overallProgress = 100 - defragStatistics.FilesFragmentedTotal * 100 / defragStatistics.FilesFragmentedAtDefragStart;
      else
        defragStatistics.overallProgress = 100;
    }


    /// <summary>
    /// Call to get the overall progress from 0 to 100%
    /// </summary>
    /// <returns></returns>
    private static float GetOverallProgress()
    {
      // Adds up the section weights only to guard against division by zero, then returns the sum
      // of progress times weight. Example: weights 0.25 and 0.75 with progress 100 and 40 give 25
      // + 30 = 55.
      float pr = 0;

      float maxWeight = 0;
      foreach (KeyValuePair<int, ProgressClass> pair in _progessInZones)
      {
        ProgressClass progressClass = pair.Value;
        maxWeight += progressClass.WeightOfSection;
      }

      //prevent division by 0
      if (maxWeight <= 0) return 0;

      foreach (KeyValuePair<int, ProgressClass> pair in _progessInZones)
      {
        ProgressClass progressClass = pair.Value;
        pr += progressClass.ProgressInSection * progressClass.WeightOfSection;
      }

      return pr;
    }

    /// <summary>
    /// Adds the raw per-zone progress and scales it by 100/1200. Example: zones at 100 and 50 give
    /// 150 / 1200 × 100 = 12.5.
    /// </summary>
    private static float GetOverallProgressByZones()
    {
      float pr = 0;

      foreach(KeyValuePair<int, ProgressClass> pair in _progessInZones)
      {
        ProgressClass progressClass = pair.Value;
        pr += progressClass.ProgressInSection;
      }
    pr = (pr / 1200)*100;
      return pr;
    }

    /// <summary>
    /// The zone seen on the previous call; -1 means none yet.
    /// </summary>
    private static int lastZone = -1;

    /// <summary>
    /// Keeps one ProgressClass per zone number and creates it on first sight. The stored progress
    /// and file count of a zone only ever increase here.
    /// </summary>
    private static void SetProgressInZone()
    {
      //must be called first whenever cluster information is requested
      if(defragStatistics.FilesCountTotal <= 0) return;

      var i = defragStatistics.CurrentZoneNumber;
      ProgressClass pc;
      if(_progessInZones.ContainsKey(i)) 
        pc = _progessInZones[i]; 
      else 
      {
        pc = new ProgressClass(i);
        _progessInZones.Add(i, pc);
      }

      //well, a minimal danger of "blinking" progress if it goes fwd and backwards, but acceptable.
     if(defragStatistics.ProgressInCurrentZone >= pc.ProgressInSection)
      pc.ProgressInSection = defragStatistics.ProgressInCurrentZone;

      //if zone changed in last step, then assume that the progress in the zone before is 100%
      //this seems to be viable, because there are often zones left out and the report on e.g. 99% is kind of a "random" number nevertheless.
      if (lastZone == -1)
      {
        lastZone = i;
      }
      else
      {
        //always reset the progress of zones of lower number, there may be skipped zones.
        if(i != lastZone)
        {
          // Runs whenever the zone number differs from the last one, in either direction. Every
          // existing entry with a lower number is set to 100, and missing zones are skipped.
          // Example: moving from zone 2 to zone 4 sets the entries for 0 to 3 that exist.
          for (int j = 0; j < i; j++)
          {
            var lastPc = (_progessInZones.ContainsKey(j)) ? _progessInZones[j] : null;
            if (lastPc != null)
            {
              lastPc.ProgressInSection = 100;
            }
          }

          lastZone = i;
        }
      }


      if(pc.FilesInZone < defragStatistics.FilesInCurrentZone)
        pc.FilesInZone = defragStatistics.FilesInCurrentZone;

      // Weights are recomputed for all zones each call. Example: 300 files in a zone out of 1200
      // in total gives 0.25.
      foreach (KeyValuePair<int,ProgressClass> pair in _progessInZones)
      {
        ProgressClass progressClass = pair.Value;
     progressClass.WeightOfSection = (float)(progressClass.FilesInZone / (float)defragStatistics.FilesCountTotal);
      }
    }

    /// <summary>
    /// Only the message id reaches the library; the parameters of m are not passed on. The native
    /// result is returned unchanged.
    /// </summary>
    internal static int TranslateMessage(ref Message m)
    {
      return MydMessage(_ptr, (uint) m.Msg);
    }

    /// <summary>
    /// Gives the library a buffer of spaces 50 characters longer than the input, reads the replaced
    /// text back from it and trims it. Example: !ZoneCount! (11 characters) gets a 61-character
    /// buffer. Returns an empty string when no run is active or the call throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    private static string ReplaceMacros(string input)
    {
      try
      {
        if(!started || _ptr == IntPtr.Zero) return "";
        string test = new string(' ',input.Length + 50);
        Debug.Assert(_ptr != null);
        lock (defragdlllock)
        {
          MydReplaceMacros(_ptr, input, test, test.Length);
        }
        return test.Trim();
      }
      catch (Exception e)
      {
        Console.WriteLine(e);
        return "";
      }
    }

    /// <summary>
    /// Continues the native run and restarts polling. It changes neither _pausedSwitch nor raises
    /// defragResumed.
    /// </summary>
    internal static void Resume()
    {
      lock (defragdlllock)
      {
        Debug.Assert(_ptr != null);
        MydPause(_ptr, 0);
      }
      TimerStatistics.Start();
      timerMap.Start();
    }

    internal static void Pause()
    {
      // Pause works as a toggle: odd calls pause and even calls resume. Both timers are
      // restarted on resume.
      _pausedSwitch = !_pausedSwitch;
      if (_pausedSwitch)
      {
        // Polling stops and one second passes before the native pause, so a tick does not start
        // against a pausing library.
        TimerStatistics.Stop();
        timerMap.Stop();
        Thread.Sleep(1000);
        if (defragPaused != null)
          defragPaused();
         
        lock (defragdlllock)
        {
          Debug.Assert(_ptr != null, "_ptr != null");
          MydPause(_ptr, ulong.MaxValue);

        }
      }
      else
      {
        lock (defragdlllock)
        {
          Debug.Assert(_ptr != null);
          MydPause(_ptr, 0);
        }

        Thread.Sleep(1000);
        if (defragResumed != null)
          defragResumed();
        TimerStatistics.Start();
        timerMap.Start();
      }
    }

    /// <summary>
    /// Requests a stop repeatedly, once a second with a 1000 ms timeout under defragdlllock, until
    /// MydStop returns 2. The loop also ends when the context is gone or a non-access-violation
    /// exception occurs. An access violation leaves ret at 0, so the loop retries. The non-blocking
    /// form does this on a new thread and then raises defragStopped.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    internal static void Stop(bool blocking = false)
    {
      if (_ptr == IntPtr.Zero) return;
      if (!blocking)
      {
        var t = new Thread(() =>
                             {
                               try
                               {

                                 int ret;

                                //Timeout in 1 seconds. Parameter must be at least 1000. If execution does not stop,
                                //then another call to MydStop will timeout with DEFRAG_STOPPED


                                 //this call does not block the calling thread, waiting must be handled outside
                                 do
                                 {
                                   Thread.Sleep(1000);
                                   ret = 0;

                                   lock (defragdlllock)
                                   {
                                     // This break leaves the do loop, not only the lock.
                                     if (_ptr == IntPtr.Zero) break;
                                     try
                                     {

                                       ret = MydStop(_ptr, 1000);
                                     }
                                     catch (AccessViolationException)
                                     {

                                       //thrown when disposed
                                     }
                                     catch (Exception)
                                     {
                                       break;
                                     }
                                   }
                                 } while (ret != 2); //returns 2 when stopping
                               }
                               catch (Exception e)
                               {
                                 Log.Instance.Error("Error:", e);
                               }

                               try
                               {
                                 if (defragStopped != null)
                                 {
                                   if (Dispatcher.CurrentDispatcher.CheckAccess())
                                     Dispatcher.CurrentDispatcher.Invoke(() => defragStopped());
                                   else
                                     defragStopped();
                                 }
                               }
                               catch (Exception e)
                               {
                                 Log.Instance.Error("Error:", e);
                               }
                             });
        t.Start();
      }


      else
      {
        try
        {
          int ret;

          //Timeout in 1 seconds. Parameter must be at least 1000. If execution does not stop,
          //then another call to MydStop will timeout with DEFRAG_STOPPED


          do
          {
            Thread.Sleep(1000);
            ret = 0;

            lock (defragdlllock)
            {
              if (_ptr == IntPtr.Zero) break;
              try
              {

                ret = MydStop(_ptr, 1000);
              }
              catch (AccessViolationException)
              {

                //thrown when disposed
              }
              catch (Exception)
              {
                break;
              }
            }
          } while (ret != 2); //returns 2 when stopping
        }
        catch (Exception e)
        {
          Log.Instance.Error("Error:", e);
        }
      }
    }

    /// <summary>
    /// Creates the context before any run and stores the handle that Defragment later attaches.
    /// </summary>
    internal static void AttachWindow(IntPtr hwnd)
    {
      Init();
      _windowHandle = hwnd;
    }

    /// <summary>
    /// Returns the shared live object. The lock only covers reading the reference, not later use by
    /// the caller.
    /// </summary>
    internal static DefragStatistics GetStatistics()
    {
      lock (SyncLock)
      {

        return defragStatistics;
      }
    }

    public static void CalculateClustersCount()
    {
      if(!started || _ptr == IntPtr.Zero) 
        return;
      ulong bytesPerCluster = 0;
      ulong totalBytes = 0;
      var values = ReplaceMacros("!BytesPerCluster!+!DiskSpaceTotalBytes!").Split(new[] { '+' }, 4);

      for (var i = 0; i < values.Length; i++)
      {
        if(!started || _ptr == IntPtr.Zero) 
          return;
        var used = values[i].Trim();
        used = used.Replace(".", "");
        used = used.Replace(",", "");
        used = used.Replace("\0", "");
        if (i == 0)
        {
          try
          {
            bytesPerCluster = ulong.Parse(used);
          }
          catch (Exception e)
          {
            Console.WriteLine(e);
          }

         
        }
        if(i == 1) 
        {
          try
            {
                totalBytes = ulong.Parse(used);
            }
          catch (Exception e)
          {
            Console.WriteLine(e);
          }
        }
      }
      clustersCount = totalBytes/bytesPerCluster;

      DllWrapper.totalBytes = totalBytes;
      DllWrapper.bytesPerCluster = bytesPerCluster;
    }

    /// <summary>
    /// Returns -1 when no run is active; otherwise it returns the library's result.
    /// </summary>
    internal static int SetRefreshDiskMap(long newValue)
    {
      if (!started || _ptr == IntPtr.Zero) return -1;
      return MydSetRefreshDiskMap(_ptr, newValue);
    }

  }

  /// <summary>
  /// Run statistics shared by reference with subscribers. Timer threads update the fields while
  /// subscribers may be reading them.
  /// </summary>
  public class DefragStatistics
  {
    public int FilesAnalyzedTotal;
    public int FilesCountTotal;
    /// <summary>
    /// Defragment sets this to 0 when it creates a new instance, overriding the -1 initializer.
    /// </summary>
    public int FilesFragmentedAtDefragStart = -1;

    public int FilesFragmentedTotal;
    public int FilesUnfragmentedTotal;
    public long MaxFragmentedClusters;
    public long MinFragmentedClusters;
    public int zoneCount;
    public int CurrentZoneNumber;
    public float Progress;
    public float ProgressInCurrentZone;
    public float FilesInCurrentZone;
    public DefragStrategies DefragStrategy;
    public DateTime StartTime;
    public bool Initial;
    public bool WorkingOnFile;
    public int overallProgress;
  }

    /// <summary>
    /// Progress state for one zone: Section is the zone number, ProgressInSection runs from 0 to
    /// 100, and WeightOfSection is the zone's share of all files.
    /// </summary>
    internal class ProgressClass
    {
        public float ProgressInSection;
        public int Section;
        public float WeightOfSection;
        public float FilesInZone;
       public ProgressClass(int section)
        {
            Section = section;

        }
    }
}
