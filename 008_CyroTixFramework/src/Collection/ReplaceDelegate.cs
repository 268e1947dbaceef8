/*
 * Callback shapes that the thread-safe dictionaries invoke to create or transform values under
 * their write lock.
 */
namespace CyroTix.Framework.Collection
{
    /// <summary>
    /// When insertResult is false, TryGetValueOrCreate returns the value without storing it.
    /// </summary>
    public delegate TValue InsertDelegateWithFlag<out TValue>(out bool insertResult);

    public delegate TValue InsertDelegate<out TValue>();

    public delegate TValue ReplaceDelegate<TValue>(TValue existing);
}
