using System;
using System.Collections;

namespace ElleLix.HistClient.Util
{
   /// <summary>
   /// The object that contains the approriate information for undoing or redoing
   /// some operation.  The information is stored in the 'Arguments', such that the
   /// 'aaUndoRedo' object knows how to undo/redo some operation.
   /// </summary>
   class aaUndoRedoElement
   {
      /// <summary>
      /// Creates a new aaUndoRedoElement with the approriate information.
      /// </summary>
      /// <param name="undoRedo">  The object which will undo/redo the element.</param>
      /// <param name="undoArgument">The arguments required to undo the element.</param>
      /// <param name="redoArgument">The arguments required to redo the element.</param>
      public aaUndoRedoElement(IUndoRedo undoRedo, object undoArgument, object redoArgument)
      {
         m_undoRedo = undoRedo;
         m_undoArgument = undoArgument;
         m_redoArgument = redoArgument;
      }

      /// <summary>
      /// Calls 'UndoRedo' with the approriate 'undo' argument.
      /// </summary>
      public void Undo()
      {
         m_undoRedo.Undo(m_undoArgument);
      }

      /// <summary>
      /// Calls 'UndoRedo' with the approriate 'redo' argument.
      /// </summary>
      public void Redo()
      {
         m_undoRedo.Redo(m_redoArgument);
      }

      private IUndoRedo m_undoRedo;    // the object that 'undo/redo's the element.
      private object m_undoArgument;   // the 'argument' that is used to control the 'undo' operation
      private object m_redoArgument;   // the 'argument' that is used to control the 'redo' operation
   }

   /// <summary>
   /// The 'aaUndoRedoManager' class provides the user with a convenient way to
   /// manage 'undo/redo' operations.  All undoable elements that are added to
   /// the 'aaUndoRedoManager' object must implment the 'IUndoRedo' interface.
   /// Operations are 'undo'ed in the reverse order in which they are added to the
   /// 'aaUndoRedoManager' - a LIFO (Last In, First Out) stack.
   /// </summary>
   public class aaUndoRedoManager
   {
      /// <summary>
      /// Creates an 'aaUndoRedoManager' object that will have up to 'maximumElements'
      /// stored for undo/redo.  After 'maximumElements' have been added to the 
      /// 'aaUndoRedoManager', any additional elements added to it will cause the first
      /// -added element to be 'lost'.
      /// </summary>
      public aaUndoRedoManager(int maximumElements)
      {
         m_maximumElements = maximumElements;
         m_elements = new ArrayList();
         m_undos = 0;
      }

      /// <summary>
      /// Returns true if 'Undo()' can be called, false otherwise.
      /// </summary>
      public bool CanUndo
      {
         get { return m_undos > 0; }
      }

      /// <summary>
      /// Returns true of 'Redo()' can be called, false otherwise.
      /// </summary>
      public bool CanRedo
      {
         // Elements at index m_undos and above are undone entries that are waiting to be redone.
         get { return (m_elements.Count - m_undos) > 0; }
      }

      /// <summary>
      /// Performs an 'Undo', 'CanUndo' must be true for this to work.
      /// </summary>
      public void Undo()
      {
         if (CanUndo)
         {
            ((aaUndoRedoElement)m_elements[--m_undos]).Undo();
         }
      }

      /// <summary>
      /// Performs a 'Redo', 'CanRedo' must be true for this to work.
      /// </summary>
      public void Redo()
      {
         if (CanRedo)
         {
            ((aaUndoRedoElement)m_elements[m_undos++]).Redo();
         }
      }

      /// <summary>
      /// Adds an 'undoable/redoable' item to the 'aaUndoRedoManager'.  The 'undoArgument'
      /// will be 'undo'ed by calling '(IUndoRedo)undoRedo.Undo(undoArgument)'.  If the 
      /// maximum history is exceeded, the first-added element in the
      /// history is discarded.  The 'undoRedo' argument
      /// passed is a reference to an object that implements the 'IUndoRedo' interface.  
      /// The 'undoArgument' and 'redoArgument' are arguments required to undo/redo the 
      /// operation.
      /// </summary>
      /// <param name="undoRedo">The <see cref="IUndoRedo"/> interface of the undoable element to add.</param>
      /// <param name="undoArgument">Argument nescessary to undo the element.</param>
      /// <param name="redoArgument">Argument nescessary to redo the element.</param>
      public void Add(IUndoRedo undoRedo, object undoArgument, object redoArgument)
      {
         // Adding after an undo drops the redo tail, as in any linear history.
         if (m_undos < m_elements.Count)
         {
            m_elements.RemoveRange(m_undos, (m_elements.Count - m_undos));
         }
         m_elements.Add(new aaUndoRedoElement(undoRedo, undoArgument, redoArgument));

         ++m_undos;
         // Once the maximum is exceeded the oldest entry is dropped; for example, with a maximum
         // of 3, adding a fourth keeps the last three with all undoable. Nothing is ever kept with
         // a maximum of 0 or less.
         if (m_elements.Count > m_maximumElements)
         {
            m_elements.RemoveAt(0);
            m_undos = m_elements.Count;
         }
      }

      private int m_maximumElements;   // The maximum number of 'aaUndoRedoElement's that we should keep track of.
      private int m_undos;             // The total number of 'undoable' 'aaUndoRedoElement's.
      private ArrayList m_elements;    // The collection of 'aaUndoRedoElement's, in order
   }
}
