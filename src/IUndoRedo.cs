namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Interface for objects supporting undo and redo operations.
    /// </summary>
    public interface IUndoRedo
    {
        /// <summary>
        /// Undoes an operation.
        /// </summary>
        /// <param name="argument">The argument.</param>
        void Undo(object argument);

        /// <summary>
        /// Redoes an operation.
        /// </summary>
        /// <param name="argument">The argument.</param>
        void Redo(object argument);
    }
}
