/*
 * Provides a rich text editor built on a WPF RichTextBox that can be hosted in a Win32 window and
 * drawn to a device context or a PNG stream. Two RichTextBox instances are kept: the editing one
 * is shown through WpfHost, and an off-screen copy receives a duplicate of the document on each
 * InvalidateDocument and is used for rendering and measuring. As a result, output reflects the
 * document as of the last load or invalidate, not live edits. CreateInstance returns
 * MTAWpfRichTextBox on MTA threads; it forwards every member by name through STAWrapper to a
 * WpfRichTextBox created on a dedicated STA thread. Selection changes reach the host through
 * Callback.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.IO;
using System.Globalization;
using System.Resources;

using System.Text;

using Dorlalix.P5.WinDefs;
using Dorlalix.P5.WPF.Utils;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;

using Dorlalix.P5.Resources;

using Color = System.Drawing.Color;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Интерфейс работы с WPF компонентом (однопоточный).
    /// </summary>
    public sealed class WpfRichTextBox: IWpfRichTextBox, IDisposable
    {
        private WpfHost wpfHost;
        private RichTextBox richTextBox;
        /// <summary>
        /// Off-screen copy used only by the renderer, MeasureText and Background. It is refreshed
        /// from richTextBox by InvalidateDocument.
        /// </summary>
        private RichTextBox renderRichTextBox;
        private WpfRenderer renderer;
        private WpfTextSelection selection;

        /// <summary>
        /// Runs the default constructor and then hosts the editor; a later SetParentWnd on this
        /// instance throws until ReleaseParentWnd is called.
        /// </summary>
        public WpfRichTextBox(IntPtr hwndParent, Rectangle rect)
            : this()
        {
            this.SetParentWnd(hwndParent, rect);
        }

        /// <summary>
        /// Создание экземпляра класса.
        /// </summary>
        public static IWpfRichTextBox CreateInstance()
        {
            // WPF controls need an STA thread. An MTA caller gets the forwarding wrapper, and any
            // other apartment state gets a direct instance.
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA)
            {
                return new MTAWpfRichTextBox();
            }

            return new WpfRichTextBox();
        }

        /// <summary>
        /// Инициализация класса отображения (и соответствующих настроек для данных классов).
        /// </summary>
        public WpfRichTextBox()
        {
            richTextBox = new RichTextBox();
            richTextBox.BorderThickness = new Thickness(1);
            // ScaleX and ScaleY cast RenderTransform to ScaleTransform, so this transform must
            // stay a ScaleTransform; any other transform makes those casts yield null and the
            // accessors throw.
            richTextBox.RenderTransform = new ScaleTransform(1, 1);
            // First subscription. InitializeEvents removes one and adds one, so the count stays at
            // exactly one after hosting or releasing.
            richTextBox.SelectionChanged += new RoutedEventHandler(RichTextBox_SelectionChanged);
            Thickness zeroThickness = new Thickness(0);
            //при каждом измениии текста сбрасываются отступы для параграфов
            richTextBox.TextChanged += delegate(Object sender, TextChangedEventArgs e)
            {
                // Only top-level blocks are reset; blocks nested inside lists or sections keep
                // their margins.
                foreach (Block p in richTextBox.Document.Blocks)
                {
                    p.Margin = zeroThickness;
                }
            };
            selection = new WpfTextSelection(richTextBox);
            richTextBox.AcceptsTab = true;
            richTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            //контекстное меню в компоненте при работе в последних версиях Excel, PowerPoint склонно к зависанию
            if (!Thread.CurrentThread.IsBackground)
                InitializeContextMenu();

            //внутреннее поле, отвечающее за рендер в растровое изображение
            renderRichTextBox = new RichTextBox();
            renderRichTextBox.BorderThickness = new Thickness(0);
            renderRichTextBox.RenderTransform = new ScaleTransform(1, 1);
            // The renderer works over the off-screen box, never the edited one.
            renderer = new WpfRenderer(this.renderRichTextBox);
        }

        private void InitializeContextMenu()
        {
            ResourceManager resourceManager = new ResourceManager("Dorlalix.P5.Resources.Rsc.Dorlalix.P5.Wpf.Utils", typeof(Dorlalix.P5.Resources.Resources).Assembly);
            CultureInfo currentCulture = Dorlalix.P5.Resources.Resources.INST.CurrentCulture;

            //создание контекстного меню и его пунктов
            this.richTextBox.ContextMenu = new ContextMenu();

            MenuItem miCopy = new MenuItem();
            miCopy.Header = resourceManager.GetString("IDS_WPFU_COPY", currentCulture);
            // Every item goes through ExecuteCommand, so Format opens FormatDialog while Copy, Cut
            // and Paste go to WpfEditorCommand.
            miCopy.Click += delegate(Object a, RoutedEventArgs b) { this.ExecuteCommand(ApplicationCommand.apCopy); };
            MenuItem miCut = new MenuItem();
            miCut.Header = resourceManager.GetString("IDS_WPFU_CUT", currentCulture);
            miCut.Click += delegate(Object a, RoutedEventArgs b) { this.ExecuteCommand(ApplicationCommand.apCut); };
            MenuItem miPaste = new MenuItem();
            miPaste.Header = resourceManager.GetString("IDS_WPFU_PASTE", currentCulture);
            miPaste.Click += delegate(Object sender, RoutedEventArgs e) { this.ExecuteCommand(ApplicationCommand.apPaste); };
            MenuItem miFormatDlg = new MenuItem();
            miFormatDlg.Header = resourceManager.GetString("IDS_WPFU_FORMATDLG_CAPTION", currentCulture);
            miFormatDlg.Click += delegate(Object sender, RoutedEventArgs e) { this.ExecuteCommand(ApplicationCommand.apFormat); };

            // Resulting menu order: Format, separator, Copy, Cut, Paste.
            this.richTextBox.ContextMenu.Items.Add(miFormatDlg);
            this.richTextBox.ContextMenu.Items.Add(new Separator());
            this.richTextBox.ContextMenu.Items.Add(miCopy);
            this.richTextBox.ContextMenu.Items.Add(miCut);
            this.richTextBox.ContextMenu.Items.Add(miPaste);

            //отключение реакции на события двойного нажатия Tab
            this.richTextBox.ContextMenu.Focusable = false;
            // Making the menu and its items non-focusable keeps keyboard focus in the editor while
            // the menu is used.
            foreach (Object mi in this.richTextBox.ContextMenu.Items)
                if (mi is MenuItem)
                    (mi as MenuItem).Focusable = false;
        }

        /// <summary>
        /// Активировать компонент. Данные действия соответствуют действиям нажатия на WPF компонент.
        /// </summary>
        public void Activate()
        {
            // The callback is notified even if the selection did not change, so the host can
            // refresh formatting state on activation.
            richTextBox.Focus();
            if (Callback != null)
                Callback.OnSelectionChanged();
        }

        /// <summary>
        /// Установить WPF компонент внутрь Win32 компонента.
        /// </summary>
        /// <param name="hwndParent"></param>
        /// <param name="rect"></param>
        public void SetParentWnd(IntPtr hwndParent, Rectangle rect)
        {
            // Only one host per instance is allowed; call ReleaseParentWnd first to move the
            // editor to another window.
            if (wpfHost != null)
                throw new Exception("WpfRichTextBox already has parent");
            // The editing box becomes the root visual of a new HwndSource child window.
            wpfHost = new WpfHost(hwndParent, rect, richTextBox, "WpfRichTextBox");
            // Forces a layout pass so the control has real sizes before anything queries it.
            richTextBox.UpdateLayout();
            InitializeEvents();
        }

        private void InitializeEvents()
        {
            //обработчик регистрируется один раз, сколько бы раз компонент ни вставляли и ни вынимали
            richTextBox.SelectionChanged -= RichTextBox_SelectionChanged;
            richTextBox.SelectionChanged += RichTextBox_SelectionChanged;
        }

        /// <summary>
        /// Вытащить WPF компонент из Win32 компонента.
        /// </summary>
        public void ReleaseParentWnd()
        {
            if (wpfHost != null)
            {
                // Destroys the child window; richTextBox and its document survive, so SetParentWnd
                // can host it again.
                wpfHost.Dispose();
                wpfHost = null;

                InitializeEvents();
            }
        }

        /// <summary>
        /// Получить объект, управляющий выделением в компоненте
        /// </summary>
        public WpfTextSelection Selection
        {
            get
            {
                return selection;
            }
        }

        /// <summary>
        /// Получить или задать callback обратного вызова из WPF компонента
        /// </summary>
        public WpfTextCallback Callback
        {
            get;
            set;
        }

        public WpfHost WpfHost
        {
            get { return wpfHost; }
        }

        /// <summary>
        /// Загрузить FlowDocument в WPF компонент.
        /// </summary>
        /// <param name="xaml">XAML-строка</param>
        public void LoadFlowDocument(string xaml)
        {
            // The cast throws if the XAML root is not a FlowDocument. The render copy is then
            // refreshed so output matches the loaded text.
            richTextBox.Document = (FlowDocument)P5XamlReader.Parse(xaml);

            InvalidateDocument();
        }

        /// <summary>
        /// Обновить отображение.
        /// </summary>
        public void InvalidateDocument()
        {
            // The render box gets its own duplicate, so edits in richTextBox do not show in
            // rendered output until the next call here.
            renderRichTextBox.Document = WpfDuplicate.Duplicate<FlowDocument>(richTextBox.Document);
        }

        /// <summary>
        /// Выполнить команду с ID над выделением компонента.
        /// </summary>
        public void ExecuteCommand(ApplicationCommand command)
        {
            if (command == ApplicationCommand.apFormat)
            {
                // The dialog is modal. Afterwards focus returns to the editor and the callback is
                // notified, because formatting may have changed what the selection reports.
                FormatDialog formatDialog = new FormatDialog(this.Selection, this.wpfHost);
                formatDialog.ShowDialog();
                this.richTextBox.Focus();
                if (this.Callback != null)
                    this.Callback.OnSelectionChanged();
                return;
            }
            WpfEditorCommand.Execute(command, richTextBox);
        }

        /// <summary>
        /// Сохранить контент WPF компонента в виде строки XAML.
        /// </summary>
        /// <returns>XAML-строка.</returns>
        public string SaveFlowDocument()
        {
            // Saves the edited document, not the render copy.
            return P5XamlWriter.Save(richTextBox.Document);
        }

        /// <summary>
        /// Задать режим отображения контента компонента.
        /// </summary>
        public RenderMode RenderMode
        {
            get { return renderer.RenderMode; }
            set { renderer.RenderMode = value; }
        }

        /// <summary>
        /// Задать ширину WPF компонента в пикселах.
        /// </summary>
        public double Width
        {
            get { return richTextBox.Width; }
            set { richTextBox.Width = value; }
        }

        /// <summary>
        /// Задать высоту WPF компонента в пикселах.
        /// </summary>
        public double Height
        {
            get { return richTextBox.Height; }
            set { richTextBox.Height = value; }
        }

        /// <summary>
        /// Задать коэффициент масштабирования по ширине
        /// </summary>
        public double ScaleX
        {
            get
            {
                return (this.richTextBox.RenderTransform as ScaleTransform).ScaleX;
            }
            set
            {
                // When hosted and zooming in, the layout width is the host width divided by the
                // scale, so the scaled content fills the host. For example, a 400 px host at
                // ScaleX 2 gives Width 200, drawn 400 wide. Otherwise the width is automatic and
                // stretched.
                if (this.wpfHost != null && value > 1)
                {
                    this.richTextBox.Width = this.wpfHost.Size.Width / value;
                    this.richTextBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                }
                else
                {
                    this.richTextBox.Width = Double.NaN;
                    this.richTextBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                }
                // Layout is updated with the new width before the transform changes. Both boxes
                // get the same scale so rendered output matches the screen.
                this.richTextBox.UpdateLayout();
                //применение трансфомации
                (this.richTextBox.RenderTransform as ScaleTransform).ScaleX = value;
                (this.renderRichTextBox.RenderTransform as ScaleTransform).ScaleX = value;
            }
        }

        /// <summary>
        /// Задать коэффициент масштабирования по высоте
        /// </summary>
        public double ScaleY
        {
            get
            {
                return (this.richTextBox.RenderTransform as ScaleTransform).ScaleY;
            }
            set
            {
                if (this.wpfHost != null && value > 1)
                {
                    // Same as ScaleX but for height. For example, a 300 px host at ScaleY 1.5
                    // gives Height 200 with top alignment.
                    this.richTextBox.Height = this.wpfHost.Size.Height / value;
                    this.richTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                }
                else
                {
                    this.richTextBox.Height = Double.NaN;
                    this.richTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                }
                this.richTextBox.UpdateLayout();
                //применение трансфомации
                (this.richTextBox.RenderTransform as ScaleTransform).ScaleY = value;
                (this.renderRichTextBox.RenderTransform as ScaleTransform).ScaleY = value;
            }
        }
        /// <summary>
        /// Задать цвет фона компонента.
        /// </summary>
        public Color Background 
        { 
            get
            {
                // Reads only the render box, because the setter changes only that box; the
                // on-screen editor's background is unaffected. A non-solid or null brush yields a
                // default Color.
                if ((this.renderRichTextBox.Background as SolidColorBrush) != null)
                {
                    System.Windows.Media.Color m = (this.renderRichTextBox.Background as SolidColorBrush).Color;
                    return Color.FromArgb(m.A, m.R, m.G, m.B);
                }
                else
                    return new Color();
            }
            set
            {           
                System.Windows.Media.Color m = System.Windows.Media.Color.FromArgb(value.A, value.R, value.G, value.B);
                this.renderRichTextBox.Background = new SolidColorBrush(m);
            }        
        }

        /// <summary>
        /// Нарисовать содержимое компонента в hdc, предоставленном извне в размере rect и с ограничением рисования clipRect.
        /// Данный метод не поддерживает режим отрисовки ClearType. Если будет задан ClearType, он будет заменен на обычный Antialias.
        /// </summary>
        public void RenderToHdc(IntPtr hdc, RectangleF rect, RectangleF clipRect)
        {
            PointF dpiFactor;
            using (Graphics graphics = Graphics.FromHdc(hdc))
                dpiFactor = WpfRenderer.GetDpiFactor(graphics);
            // rect is in millimetres: width × DPI × device factor / 25.4 gives pixels, and
            // dividing by ScaleX undoes the scale transform. For example, 25.4 mm, factor 1 and
            // ScaleX 2 give DPI/2 pixels, truncated to int.
            renderer.ElementHost.Width = (int)((rect.Width * WpfRenderer.DPI * dpiFactor.X) / 25.4f / ScaleX);
            renderer.ElementHost.Height = (int)((rect.Height * WpfRenderer.DPI * dpiFactor.Y) / 25.4f / ScaleY);
            // The new host size must be laid out before rendering, or the previous size would be
            // drawn.
            renderRichTextBox.UpdateLayout();
            renderer.Render(hdc, rect, clipRect);
        }

        public MemoryStream RenderToPng(float DpiX, float DpiY, RectangleF rect)
        {
            // Same millimetre-to-pixel sizing as RenderToHdc, but the factor comes from the
            // requested DPI instead of a device context.
            PointF dpiFactor = WpfRenderer.GetDpiFactor(DpiX, DpiY);
            renderer.ElementHost.Width = (int)((rect.Width * WpfRenderer.DPI * dpiFactor.X) / 25.4f / ScaleX);
            renderer.ElementHost.Height = (int)((rect.Height * WpfRenderer.DPI * dpiFactor.Y) / 25.4f / ScaleY);
            renderRichTextBox.UpdateLayout();

            return renderer.RenderWpfToPng(DpiX, DpiY, rect);
        }

        /// <summary>
        /// Определить размер текста.
        /// </summary>
        public SizeF MeasureText(SizeF Size)
        {
            // Clearing the size lets the box report its natural size within the given bounds,
            // which are truncated to whole units. These values stay set afterwards.
            renderRichTextBox.Width = Double.NaN;
            renderRichTextBox.Height = Double.NaN;
            renderRichTextBox.Measure(new System.Windows.Size((int)Size.Width, (int)Size.Height));

            return new SizeF((float)renderRichTextBox.DesiredSize.Width, (float)renderRichTextBox.DesiredSize.Height);
        }

        /// <summary>
        /// Освободить все ресурсы компонента.
        /// </summary>
        public void Dispose()
        {
            // The hosted window and the renderer are released; the RichTextBox instances need no
            // disposal.
            if (wpfHost != null)
                wpfHost.Dispose();
            if (renderer != null)
                renderer.Dispose();
        }

        #region event handlers
        
        /// <summary>
        /// Only reports to the callback when one is set; selection changes before a callback is
        /// assigned are dropped.
        /// </summary>
        private void RichTextBox_SelectionChanged(Object a, RoutedEventArgs b)
        {
            if (this.Callback != null)
                this.Callback.OnSelectionChanged();
        }

        #endregion event handlers
    }

    /// <summary>
    /// Однопоточная обертка.
    /// </summary>
    public sealed class MTAWpfRichTextBox : IWpfRichTextBox, IDisposable
    {
        /// <summary>
        /// The field initializer creates the real WpfRichTextBox on the STA thread while this
        /// wrapper is being constructed.
        /// </summary>
        private STAWrapper<WpfRichTextBox> sta = new STAWrapper<WpfRichTextBox>();

        public void Activate()
        {
            // Each member forwards its own name and arguments to the wrapped instance; the caller
            // waits for the result.
            sta.Invoke("Activate");
        }

        public Color Background
        {
            get
            {
                // Property getters use the result-returning Invoke with no arguments, and setters
                // use the void Invoke with the new value as the only argument.
                return sta.Invoke<Color>("Background");
            }
            set
            {
                sta.Invoke("Background", value);
            }
        }

        public WpfTextCallback Callback
        {
            get
            {
                return sta.Invoke<WpfTextCallback>("Callback");
            }
            set
            {
                sta.Invoke("Callback", value);
            }
        }

        public void ExecuteCommand(ApplicationCommand command)
        {
            sta.Invoke("ExecuteCommand", command);
        }

        public double Height
        {
            get
            {
                return sta.Invoke<double>("Height");
            }
            set
            {
                sta.Invoke("Height", value);
            }
        }

        public void InvalidateDocument()
        {
            sta.Invoke("InvalidateDocument");
        }

        public void LoadFlowDocument(string xaml)
        {
            sta.Invoke("LoadFlowDocument", xaml);
        }

        public SizeF MeasureText(SizeF Size)
        {
            return sta.Invoke<SizeF>("MeasureText", Size);
        }

        public void ReleaseParentWnd()
        {
            sta.Invoke("ReleaseParentWnd");
        }

        public RenderMode RenderMode
        {
            get
            {
                return sta.Invoke<RenderMode>("RenderMode");
            }
            set
            {
                sta.Invoke("RenderMode", value);
            }
        }

        public void RenderToHdc(IntPtr hdc, RectangleF rect, RectangleF clipRect)
        {
            // The device context handle is used on the STA thread, while the caller waits for
            // rendering to finish.
            sta.Invoke("RenderToHdc", hdc, rect, clipRect);
        }

        public MemoryStream RenderToPng(float DpiX, float DpiY, RectangleF rect)
        {
            // The stream is created on the STA thread and handed back to the caller.
            return sta.Invoke<MemoryStream>("RenderToPng", DpiX, DpiY, rect);
        }

        public string SaveFlowDocument()
        {
            return sta.Invoke<string>("SaveFlowDocument");
        }

        public double ScaleX
        {
            get
            {
                return sta.Invoke<double>("ScaleX");
            }
            set
            {
                sta.Invoke("ScaleX", value);
            }
        }

        public double ScaleY
        {
            get
            {
                return sta.Invoke<double>("ScaleY");
            }
            set
            {
                sta.Invoke("ScaleY", value);
            }
        }

        public WpfTextSelection Selection
        {
            get
            {
                // No selection object or host is exposed through this wrapper; both members return
                // null.
                return null;
            }
        }

        public void SetParentWnd(IntPtr hwndParent, Rectangle rect)
        {
            sta.Invoke("SetParentWnd", hwndParent, rect);
        }

        public double Width
        {
            get
            {
                return sta.Invoke<double>("Width");
            }
            set
            {
                sta.Invoke("Width", value);
            }
        }

        public WpfHost WpfHost
        {
            get { return null; }
        }

        public void Dispose()
        {
            // Sends the dispose command, so the wrapped instance's Dispose runs on its own STA
            // thread.
            sta.DisposeObject();
        }
    }
}
