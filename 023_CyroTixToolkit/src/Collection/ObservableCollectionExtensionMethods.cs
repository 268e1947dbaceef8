/*
 * Builds an ObservableCollection of converted items that follows later changes to the source
 * collection. A CollectionChanged handler on the source converts added items and inserts them at
 * the matching index. Any move, removal, replacement or reset clears the output and converts the
 * whole source again. A null source returns null and attaches nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CyroTix.Toolkit.Collection {
    public static class ObservableCollectionExtensionMethods {
        public static ObservableCollection<TOutput> MapAll<TInput, TOutput>(this ObservableCollection<TInput> inputColl,
                                                                                  Converter<TInput, TOutput> assignment) {
            if(inputColl == null) return null;
            var outputColl = new ObservableCollection<TOutput>();
            inputColl.CollectionChanged += delegate(object s, NotifyCollectionChangedEventArgs e) {
                switch(e.Action) {
                case NotifyCollectionChangedAction.Add:
                    // Added items are inserted at their index in the source.
                    int index = e.NewStartingIndex;
                    // Consecutive indices keep the new items in source order, e.g. two items at
                    // NewStartingIndex 2 land at output positions 2 and 3.
                    foreach(TInput item in e.NewItems) {
                        outputColl.Insert(index++, assignment(item));
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    // Each rebuild calls the converter again for every source item, not only for
                    // the changed ones.
                    outputColl.Clear();
                    foreach(TInput item in inputColl) {
                        outputColl.Add(assignment(item));
                    }
                    break;
                }
            };
            foreach(TInput item in inputColl) {
                TOutput conv = assignment(item);
                outputColl.Add(conv);
            }
            return outputColl;
        }
    }
}
