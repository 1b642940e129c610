using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Documents;
using Controls = System.Windows.Controls;
using Drawing = System.Drawing;
using Input = System.Windows.Input;
using Media = System.Windows.Media;
using Forms = System.Windows.Forms;
using System.Diagnostics;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>Рабочая библиотека WPF. </summary>
  public sealed class WpfLib
  {
    WpfLib()
    {
      // Any exception here is swallowed, which leaves isLoaded false.
      try
      {
        // The HwndSource is built only on STA threads, because WPF windows need an STA thread.
        if (System.Threading.Thread.CurrentThread.GetApartmentState() ==
                                          System.Threading.ApartmentState.STA)
        {
          new System.Windows.Interop.HwndSource(
            new System.Windows.Interop.HwndSourceParameters());
        }

        new Run();
        var versionInfo = FileVersionInfo.GetVersionInfo(typeof(System.Windows.Documents.Run).Assembly.Location);
        var version = new Version(versionInfo.ProductMajorPart, versionInfo.ProductMinorPart, versionInfo.ProductBuildPart, versionInfo.ProductPrivatePart);
        // True only for a product version strictly above 3.0.6920.1109. That exact version itself
        // gives false.
        isLoaded = version > new Version(3, 0, 6920, 1109);

        // Это не любое возможное, однако это условно допустимое определение
        // Отсутствия поддержки функций установкой Microsoft .NETFramework 3.0 
      }
      catch
      {
      }
    }

    /// <summary>
    /// Объект WPF.
    /// </summary>
    public static WpfLib inst;

    /// <summary>
    /// Возвращает естественно инициализируемый
    /// объект WPF "INST", или вновь созданную запись
    /// для нового класса.
    /// </summary>
    public static WpfLib INST
    {
      get
      {
        // The lock ensures a single instance. Because the constructor swallows its own errors,
        // inst is still assigned even when WPF failed to load.
        lock (locker)
        {
          try
          {
            if (inst == null) inst = new WpfLib();
          }
          catch { }
        }
        return inst;
      }
    }

    private static STAHolder staHolder;

    internal static STAHolder StaHolder
    {
      get
      {
        // Shares the lock with INST, so only one STAHolder is ever created.
        lock (locker)
        {
          if (staHolder == null) staHolder = new STAHolder();
        }
        return staHolder;
      }
    }

    private bool isLoaded;
    /// <summary>
    /// Признак, загружена ли поддерживаемая версия WPF.
    /// </summary>
    public bool IsLoaded { get { return isLoaded; } }

    private static object locker = new object();
  }
}
