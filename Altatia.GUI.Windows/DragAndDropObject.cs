/*
 * Carries one drag operation's payload, file list, effect, pointer position and optional hint text
 * between the drag source and the drop targets. While the drag lasts it listens to the window's
 * QueryContinueDrag, so a small topmost window showing the hint follows the pointer. Release stops
 * that listening and closes the hint window, and must be called once the drag is over.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Altatia.GUI.DragAndDrop;

namespace Altatia.GUI
{
  public class DragAndDropObject : IDragObject, IDropObject
  {
    /// <summary>
    /// Shared counter that gives each new object the next ID, starting at 0.
    /// </summary>
    private static long nextID = 0;

    private long id;
    private DropEffect effect;
    private object data;
    private List<string> files;

    private int mouseX;
    private int mouseY;

    private string hint;
    private System.Windows.Window window;
    private System.Windows.Window hintWindow;
    private System.Windows.Controls.Label hintLabel;

    public DragAndDropObject( System.Windows.Window window )
    {
      this.id = nextID++;
      this.effect = DropEffect.None;
      this.data = null;
      this.files = new List<string>();

      // This subscription keeps the object reachable from the window until Release removes it.
      window.QueryContinueDrag += QueryContinueDrag;
      this.window = window;
    }

    public long ID => id;

    public DropEffect Effect
    {
      set => effect = value;
      get => effect;
    }

    public object Data
    {
      set => data = value;
      get => data;
    }

    public IList<string> Files
    {
      // Both directions copy the list, so callers cannot change the stored files afterwards;
      // setting null stores an empty list.
      set => files = value == null ? new List<string>() : new List<string>( value );
      get => new List<string>( files );
    }

    public string Hint
    {
      set
      {
        // Setting null closes the hint window; any other value shows or updates it at once.
        hint = value;
        UpdateHint();
      }
      get => hint;
    }

    public int MouseX
    {
      set => mouseX = value;
      get => mouseX;
    }

    public int MouseY
    {
      set => mouseY = value;
      get => mouseY;
    }

    internal void Release()
    {
      window.QueryContinueDrag -= QueryContinueDrag;
      DisposeHint();
    }

    private void QueryContinueDrag( object sender, QueryContinueDragEventArgs e )
    {
      UpdateHint();
    }

    private void UpdateHint()
    {
      if ( hint == null )
      {
        DisposeHint();
        return;
      }

      // The window is built once and reused: it is borderless, transparent, topmost, off the
      // taskbar and excluded from hit testing.
      if ( hintWindow == null )
      {
        hintWindow = new System.Windows.Window();
        hintWindow.WindowStyle = WindowStyle.None;
        hintWindow.AllowsTransparency = true;
        hintWindow.AllowDrop = true;
        hintWindow.Background = null;
        hintWindow.IsHitTestVisible = false;
        hintWindow.SizeToContent = SizeToContent.WidthAndHeight;
        hintWindow.Topmost = true;
        hintWindow.ShowInTaskbar = false;
        hintWindow.SourceInitialized += ( sender, e ) => Toolkit.MakeLayeredTransparent( hintWindow );

        hintLabel = new System.Windows.Controls.Label();
        // The hint wraps at a quarter of the source window's width.
        hintLabel.MaxWidth = window.Width / 4;
        hintLabel.Foreground = SystemColors.ControlTextBrush;
        hintLabel.Background = ResourceManager.GetBrush( (uint)( System.Windows.SystemColors.ControlColor.R << 24 | System.Windows.SystemColors.ControlColor.G << 16 ) | (uint)System.Windows.SystemColors.ControlColor.B << 8 | 204u );
        hintLabel.IsHitTestVisible = false;

        hintWindow.Content = hintLabel;
        hintWindow.Show();
      }

      Point position = Toolkit.MousePosition;
      hintLabel.Content = hint;
      // Layout is updated first so that ActualWidth and ActualHeight match the new text before
      // positioning.
      hintWindow.UpdateLayout();
      // Centres the hint horizontally just above the pointer: with the pointer at (500, 300) and a
      // 120 by 30 hint, it lands at left 440, top 270.
      hintWindow.Left = Toolkit.ToInt( position.X - hintWindow.ActualWidth / 2 );
      hintWindow.Top = Toolkit.ToInt( position.Y - hintWindow.ActualHeight );
    }

    private void DisposeHint()
    {
      if ( hintWindow != null )
      {
        hintWindow.Close();
        // Nulling both fields lets the next non-null hint build a fresh window.
        hintWindow = null;
        hintLabel = null;
      }
    }
  }
}
