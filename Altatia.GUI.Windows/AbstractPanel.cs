/*
 * Gives a panel drag-and-drop on its canvas, and attaches WPF mouse and drag handlers only while
 * someone listens. A left-button move past the system drag distance builds a DragAndDropObject,
 * lets DragStarted handlers fill it, and runs a blocking WPF drag with it stored under the
 * "Altatia.Object" format. On the receiving side, DragEnter and DragOver switch off hit testing on
 * the canvas's descendants and record each one in disabledElements. DragLeave or Drop turns them
 * back on. ValidateDrag, DragLeft and Dropped share one set of canvas hooks, which exists while
 * any of the three has a handler.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Altatia.GUI.DragAndDrop;

namespace Altatia.GUI
{
  abstract class AbstractPanel : AbstractContainerControl<CustomDrawableCanvas>
  {
    /// <summary>
    /// Mouse position at the last button press, relative to the root element; MouseMove measures
    /// the drag distance from it.
    /// </summary>
    private Point clickPosition;
    private DragAndDropObject data;

    private Action<IDragObject> dragStarted;
    private Action<IDropObject> validateDrag;
    private Action<IDropObject> dragLeft;
    private Action<IDropObject> dropped;

    /// <summary>
    /// Elements whose hit testing was switched off during a drag over this panel. It holds only
    /// elements that were hit-testable before, so RestoreHitTest never re-enables one that was
    /// already off.
    /// </summary>
    private ISet<UIElement> disabledElements;

    internal AbstractPanel( CustomDrawableCanvas parent )
      : base( parent, new CustomDrawableCanvas( parent.Window ) )
    {
      disabledElements = new HashSet<UIElement>();
    }

    #region Drag&Drop

    public event Action<IDragObject> DragStarted
    {
      add
      {
        // The canvas mouse handlers are attached only for the first subscriber and detached when
        // the last one leaves, so a panel with no drag source does no work on mouse moves.
        bool init = dragStarted == null;
        dragStarted += value;
        if ( init )
        {
          Canvas.MouseDown += MouseDown;
          Canvas.MouseMove += MouseMove;
        }
      }
      remove
      {
        dragStarted -= value;
        if ( dragStarted == null )
        {
          Canvas.MouseDown -= MouseDown;
          Canvas.MouseMove -= MouseMove;
        }
      }
    }

    public event Action<IDropObject> ValidateDrag
    {
      add
      {
        // The three drop events share one set of canvas handlers, so hooks and AllowDrop are set
        // up only when all three handler lists were empty before this add.
        bool init = validateDrag == null && dragLeft == null && dropped == null;
        validateDrag += value;
        if ( init )
        {
          Canvas.AllowDrop = true;
          Canvas.DragEnter += DragEnter;
          Canvas.DragOver += DragOver;
          Canvas.DragLeave += DragLeave;
          Canvas.Drop += Drop;
        }
      }
      remove
      {
        validateDrag -= value;
        // Unhooks only once no drop event has a handler left; removing a handler from one while
        // another is still subscribed keeps the canvas a drop target.
        if ( validateDrag == null && dragLeft == null && dropped == null )
        {
          Canvas.AllowDrop = false;
          Canvas.DragEnter -= DragEnter;
          Canvas.DragOver -= DragOver;
          Canvas.DragLeave -= DragLeave;
          Canvas.Drop -= Drop;
        }
      }
    }

    public event Action<IDropObject> DragLeft
    {
      add
      {
        bool init = validateDrag == null && dragLeft == null && dropped == null;
        dragLeft += value;
        if ( init )
        {
          Canvas.AllowDrop = true;
          Canvas.DragEnter += DragEnter;
          Canvas.DragOver += DragOver;
          Canvas.DragLeave += DragLeave;
          Canvas.Drop += Drop;
        }
      }
      remove
      {
        dragLeft -= value;
        if ( validateDrag == null && dragLeft == null && dropped == null )
        {
          Canvas.AllowDrop = false;
          Canvas.DragEnter -= DragEnter;
          Canvas.DragOver -= DragOver;
          Canvas.DragLeave -= DragLeave;
          Canvas.Drop -= Drop;
        }
      }
    }

    public event Action<IDropObject> Dropped
    {
      add
      {
        bool init = validateDrag == null && dragLeft == null && dropped == null;
        dropped += value;
        if ( init )
        {
          Canvas.AllowDrop = true;
          Canvas.DragEnter += DragEnter;
          Canvas.DragOver += DragOver;
          Canvas.DragLeave += DragLeave;
          Canvas.Drop += Drop;
        }
      }
      remove
      {
        dropped -= value;
        if ( validateDrag == null && dragLeft == null && dropped == null )
        {
          Canvas.AllowDrop = false;
          Canvas.DragEnter -= DragEnter;
          Canvas.DragOver -= DragOver;
          Canvas.DragLeave -= DragLeave;
          Canvas.Drop -= Drop;
        }
      }
    }

    private void MouseDown( object sender, MouseEventArgs e )
    {
      // Clears any object left from an earlier drag so a new press starts clean.
      data = null;
      clickPosition = e.GetPosition( null );
    }

    private void MouseMove( object sender, MouseEventArgs e )
    {
      if ( e.LeftButton == MouseButtonState.Pressed && dragStarted != null )
      {
        Vector diff = clickPosition - e.GetPosition( null );

        // A drag starts once the pointer has moved more than the system minimum on either axis.
        // With a minimum of 4, a move of 5 pixels right starts it, while 3 right and 3 down does
        // not.
        if ( Math.Abs( diff.X ) > SystemParameters.MinimumHorizontalDragDistance ||
             Math.Abs( diff.Y ) > SystemParameters.MinimumVerticalDragDistance )
        {
          data = new DragAndDropObject( Parent.Window );
          // Handlers fill in Data, Files and Hint on the new object before it is packaged.
          dragStarted?.Invoke( data );

          DataObject dataObject = new DataObject();
          dataObject.SetData( "Altatia.Object", data );

          // Files are also offered in the standard file-drop format, which takes a string array,
          // so targets outside the program can accept the drag.
          if ( data.Files.Count > 0 )
          {
            dataObject.SetData( DataFormats.FileDrop, new List<string>( data.Files ).ToArray(), true );
          }

          // DoDragDrop blocks until the drop or cancel, so Release runs after the whole drag and
          // removes the hint window and the QueryContinueDrag hook.
          DragDrop.DoDragDrop( Canvas, dataObject, DragDropEffects.All );

          data.Release();
        }
      }
    }

    private void DragEnter( object sender, DragEventArgs e )
    {
      // Only drags that carry this program's object change hit testing; other drags leave the
      // children alone.
      if ( e.Data?.GetData( "Altatia.Object" ) is DragAndDropObject )
      {
        RemoveHitTest( Canvas.Children );
      }
    }

    private void DragOver( object sender, DragEventArgs e )
    {
      if ( e.Data?.GetData( "Altatia.Object" ) is DragAndDropObject drag )
      {
        Point position = e.GetPosition( Canvas );
        // The effect is reset to Move on every DragOver, so a ValidateDrag handler must set Copy
        // or None each time it wants them; the last handler to set it wins.
        drag.Effect = DropEffect.Move;
        drag.MouseX = Toolkit.ToInt( position.X );
        drag.MouseY = Toolkit.ToInt( position.Y );

        validateDrag?.Invoke( drag );

        // Every branch marks the event handled, so the effect chosen here stands.
        if ( drag.Effect == DropEffect.Move )
        {
          e.Effects = DragDropEffects.Move;
          e.Handled = true;
        }
        else if ( drag.Effect == DropEffect.Copy )
        {
          e.Effects = DragDropEffects.Copy;
          e.Handled = true;
        }
        else
        {
          e.Effects = DragDropEffects.None;
          e.Handled = true;
        }

        // Repeated on each move so children added during the drag are also switched off. Elements
        // already recorded are skipped because they are no longer hit-testable.
        RemoveHitTest( Canvas.Children );
      }
    }

    private void DragLeave( object sender, DragEventArgs e )
    {
      // Hit testing is restored in finally so a throwing DragLeft handler cannot leave the panel's
      // children unclickable.
      try
      {
        if ( e.Data?.GetData( "Altatia.Object" ) is DragAndDropObject drag )
        {
          Point position = e.GetPosition( Canvas );
          drag.MouseX = Toolkit.ToInt( position.X );
          drag.MouseY = Toolkit.ToInt( position.Y );

          dragLeft?.Invoke( drag );
        }
      }
      finally
      {
        RestoreHitTest();
      }
    }

    private void Drop( object sender, DragEventArgs e )
    {
      // As in DragLeave, the pointer position is refreshed before handlers run, and hit testing
      // comes back even if a handler throws.
      try
      {
        if ( e.Data?.GetData( "Altatia.Object" ) is DragAndDropObject drop )
        {
          Point position = e.GetPosition( Canvas );
          drop.MouseX = Toolkit.ToInt( position.X );
          drop.MouseY = Toolkit.ToInt( position.Y );

          dropped?.Invoke( drop );
        }
      }
      finally
      {
        RestoreHitTest();
      }
    }

    private void RemoveHitTest( UIElementCollection children )
    {
      // Walks the tree depth-first through nested panels; the content of elements that are not
      // panels is not visited.
      foreach ( object child in children )
      {
        UIElement element = child as UIElement;

        if ( element != null )
        {
          if ( element.IsHitTestVisible )
          {
            element.IsHitTestVisible = false;
            disabledElements.Add( element );
          }

          if ( child is System.Windows.Controls.Panel panel )
          {
            RemoveHitTest( panel.Children );
          }
        }
      }
    }

    private void RestoreHitTest()
    {
      foreach ( UIElement element in disabledElements )
      {
        element.IsHitTestVisible = true;
      }

      // Clearing lets the next drag record a fresh set.
      disabledElements.Clear();
    }

    #endregion

    public uint BackgroundColor
    {
      // Reads back only a solid-colour background; any other brush reaches ToRGBA as null.
      get => Toolkit.ToRGBA( Element.Background as System.Windows.Media.SolidColorBrush );
      set => Element.Background = ResourceManager.GetBrush( value );
    }

    protected override CustomDrawableCanvas Canvas => Element;
  }
}
