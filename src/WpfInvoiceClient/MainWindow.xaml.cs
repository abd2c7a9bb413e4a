/*
 * Runs a batch load test against a conversion service. A button click starts a background loop
 * that launches one worker task per requested file and caps in-flight tasks at the thread count
 * from a text box. Each worker builds input data, sends it to the URL through OfdConvertorCall and
 * passes the result to DealOfdOutParam. Counters shared between threads go through Interlocked and
 * volatile fields, and a one-second DispatcherTimer reads them to show totals and speed. Log lines
 * from worker threads reach the list control through Dispatcher.Invoke.
 */
using LibOfdCreatorParam;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WpfInvoiceClient
{
  /// <summary>
  /// 生成类别
  /// </summary>
  public enum EN_CreateType
  {
    发票,
    结婚证
  }
  public partial class MainWindow : Window
  {
    //生成ofd文件统计
    private long _ofdFileCount, _ofdFileCountPre;//生成的文件个数,分别是一秒前的统计和一秒后统计.用来计算生成速度
    private volatile int _curOfdCreateTask = 0;//正在进行的任务数.只能等它为0时才能进行后面的计算!
    /// <summary>
    /// Files still to request in the current batch, set by the click handler and decremented by the
    /// loop before each CreateOfdFile call.
    /// </summary>
    private volatile int _ofdCreateCountLeft = 0;
    /// <summary>
    /// Suffix for saved file names; it increments only on success and is never reset, so names stay
    /// distinct even within the same second.
    /// </summary>
    private int _ofdFileIndex = 0;

    private volatile int _callThreadCount = 10;//调用线程数量
    private System.Windows.Threading.DispatcherTimer _wndTimer;
    private DateTime _startTimeBatchCreate = DateTime.Now;
    /// <summary>
    /// Passed to InvoiceCreator.Creat and updated from txtGoogInfoCount.
    /// </summary>
    private int _googInfoCount = 8;

    private bool _isSaveOfdFile = true;//保存文件的选项
    private bool _isShowLog = true;//记录日志的选项

    public MainWindow()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Starts the speed timer and fills the batch-size combo with 1 to 10000, selecting 1 by
    /// default.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      _wndTimer = new DispatcherTimer();
      _wndTimer.Interval = TimeSpan.FromSeconds(1);
      _wndTimer.Tick += dtimer_Tick;
      _wndTimer.Start();

      var curs = new List<int>()
            {
                1,
                10,
                100,
                1000,
                10000
            };
      this.comboOfdCreateCount.ItemsSource = curs;
      this.comboOfdCreateCount.SelectedIndex = 0;

    }
    private void dtimer_Tick(object sender, EventArgs e)
    {
      // Because the timer fires every second, the difference is files per second; for example, 120
      // at the last tick and 155 now shows 35.
      long curCount = _ofdFileCount - _ofdFileCountPre;
      _ofdFileCountPre = _ofdFileCount;
      this.txtOfdFileCount.Text = _ofdFileCount.ToString();
      this.txtOfdFileSpeed.Text = curCount.ToString();
    }

    private EN_CreateType GetCreateType()
    {
      if (this.radioFapiao.IsChecked == true)
      {
        return EN_CreateType.发票;
      }
      else if (this.radioJiehunzheng.IsChecked == true)
      {
        return EN_CreateType.结婚证;
      }
      // Falls back to 发票 when neither radio button is checked.
      return EN_CreateType.发票;
    }
    //修改调用线程数
    private void txtCallThreadCount_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Text that does not parse resets the box to 10, which raises TextChanged again and sets the
      // count to 10; values are clamped to 1..100, so 250 becomes 100.
      try
      {
        this._callThreadCount = int.Parse(txtCallThreadCount.Text.Trim());
        if (this._callThreadCount < 1)
        {
          this._callThreadCount = 1;
        }

        if (this._callThreadCount > 100)
        {
          this._callThreadCount = 100;
        }
      }
      catch (Exception ex)
      {
        this.txtCallThreadCount.Text = "10";
        return;
      }
    }

    private async void btnCreateOfdBatch_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.txtBatchCreateSpan.Text = string.Empty;
        string url = this.txtHttpUrl.Text.Trim();
        // Reads the combo's text, so a typed non-integer throws and is logged by the outer catch.
        var curTotalCreateCount = int.Parse(this.comboOfdCreateCount.Text.Trim());
        //设置生成文件数量
        this._ofdCreateCountLeft = curTotalCreateCount;
        this._curOfdCreateTask = 0;
        //获取创建的类别
        var curCreateType = this.GetCreateType();
        this._startTimeBatchCreate = DateTime.Now;
        // The launch loop runs on a pool thread so the window stays responsive; after the await,
        // the code is back on the UI thread to set the text box.
        await System.Threading.Tasks.Task.Run(() =>
        {
          while (true)
          {
            //判断是否超过每批的创建上限
            if (this._ofdCreateCountLeft <= 0)
              break;
            //判断线程是否太忙,留出线程处理任务,避免拥挤
            if (this._curOfdCreateTask >= this._callThreadCount)
            {
              // Waits a millisecond at a time until a worker finishes and frees a slot.
              Thread.Sleep(1);
            }
            else
            {
              //任务数量减一
              Interlocked.Decrement(ref _ofdCreateCountLeft);
              try
              {
                this.CreateOfdFile(url, curCreateType);
              }
              catch (Exception ex)
              {
                this.AddLog(ex.Message);
                // A synchronous failure, such as input creation throwing, stops further launches,
                // while tasks already started keep running.
                break;
              }
            }
          }

          // Waits for every in-flight task, so the measured time covers all responses.
          while (this._curOfdCreateTask != 0)
          {

          }
        });
        //算出耗费总时间
        var curSpan = (DateTime.Now - _startTimeBatchCreate).TotalSeconds;
        // Uses the requested count, not successes; for example, 1000 files in 12.5 seconds shows
        // 80.00.
        var curSpeed = curTotalCreateCount / curSpan;
        this.txtBatchCreateSpan.Text = string.Format("耗时: " + curSpan.ToString("f2") + "秒,速度: " + curSpeed.ToString("f2") + " 个/秒");
      }
      catch (Exception ex)
      {
        this.AddLog(ex.Message);
      }
    }
    /// <summary>
    /// Builds the input on the calling thread, then sends it on a separate task so the batch loop
    /// can keep launching.
    /// </summary>
    private void CreateOfdFile(string url, EN_CreateType createType)
    {
      WebClientInputParam inputParam = null;
      //创建输入数据
      if (createType == EN_CreateType.发票)
      {
        var curInvoice = new InvoiceCreator();
        inputParam = curInvoice.Creat(this._googInfoCount);
      }
      else if (createType == EN_CreateType.结婚证)
      {
        var curMarriageCert = new MarriageCertCreator();
        inputParam = curMarriageCert.Creat();
      }

      WebClientOutputParam ofdOutputParam = null;

      // Counted before Task.Run so the slot check and the final wait see the task before it
      // starts.
      Interlocked.Increment(ref _curOfdCreateTask);
      System.Threading.Tasks.Task.Run(() =>
      {
        try
        {
          DateTime t1 = DateTime.Now;

          OfdConvertorCall call1 = new OfdConvertorCall();
          call1.HttpServerUrl = url;
          call1.ConvertorCall(inputParam, out ofdOutputParam);
          // The timing covers only the conversion call.
          TimeSpan span = DateTime.Now - t1;
          DealOfdOutParam(ofdOutputParam, span);

        }
        catch (Exception ex)
        {
          this.AddLog(ex.Message);
        }
        // Reached after both success and a caught exception, releasing the slot.
        Interlocked.Decrement(ref _curOfdCreateTask);
        //防止容错处理造成异常
        if (_curOfdCreateTask < 0)
          this._curOfdCreateTask = 0;

      });

    }
    private void DealOfdOutParam(WebClientOutputParam ofdOutputParam, TimeSpan span)
    {
      if (ofdOutputParam.OK)
      {
        string fileName = string.Empty;
        Interlocked.Increment(ref _ofdFileCount);
        int curIndex = Interlocked.Increment(ref _ofdFileIndex);
        // The name combines a second-resolution timestamp with the index, so index 42 ends in
        // _42.ofd under the working directory.
        fileName = string.Format(@".\ofd\{0}_{1}.ofd", DateTime.Now.ToString("yyyyMMddHHmmss"), curIndex);
        if (this._isShowLog)
        {
          this.AddLog(string.Format("生成成功 {0};耗时:{1}毫秒", fileName, span.TotalMilliseconds));
        }
        //文件写出到文件中
        if (_isSaveOfdFile)
        {
          // Has no effect if the folder exists and must come before the first write.
          Directory.CreateDirectory(@".\ofd");
          // Invalid Base64 throws here and is logged by the task's catch in CreateOfdFile.
          byte[] bytes = Convert.FromBase64String(ofdOutputParam.OfdFileDataBase64);
          File.WriteAllBytes(fileName, bytes);
        }
      }
      else
      {
        if (this._isShowLog)
        {
          this.AddLog(string.Format("生成失败;耗时:{0}毫秒.{1}", span.TotalMilliseconds, ofdOutputParam.Message));
        }
      }
    }
    /// <summary>
    /// 添加log
    /// </summary>
    /// <param name="message"></param>
    private void AddLog(string message)
    {
      // The check comes before marshalling, so disabled logging skips the UI dispatch.
      if (!_isShowLog)
        return;
      // Invoke blocks the worker until the UI thread has added the row.
      this.Dispatcher.Invoke(() => AddLogInner(message));

    }
    private void AddLogInner(string message)
    {
      LogMessage log = new LogMessage
      {
        Str = new string[3]
      };
      // The row number follows the list count, so numbering restarts at 1 after the list is
      // cleared.
      log.Str[0] = (this.ListLogInfo.Items.Count + 1).ToString();
      log.Str[1] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
      log.Str[2] = message;
      this.ListLogInfo.Items.Add(log);
    }

    private void menuItemClearAll_Click(object sender, RoutedEventArgs e)
    {
      this.ListLogInfo.Items.Clear();
    }

    private void checkSaveOfd_Click(object sender, RoutedEventArgs e)
    {
      // Worker tasks read this flag for each result, so toggling it takes effect mid-batch.
      this._isSaveOfdFile = this.checkSaveOfd.IsChecked == true ? true : false;
    }

    private void checkShowLog_Click(object sender, RoutedEventArgs e)
    {
      this._isShowLog = this.checkShowLog.IsChecked == true ? true : false;
    }

    private void txtGoogInfoCount_TextChanged(object sender, TextChangedEventArgs e)
    {
      try
      {
        // Invalid text shows the error and restores the last valid value.
        _googInfoCount = int.Parse(txtGoogInfoCount.Text.Trim());
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
        txtGoogInfoCount.Text = _googInfoCount.ToString();
      }

    }

    private void btnOpenSaveDir_Click(object sender, RoutedEventArgs e)
    {
      Process.Start("explorer.exe", @".\ofd");
    }
  }
}
