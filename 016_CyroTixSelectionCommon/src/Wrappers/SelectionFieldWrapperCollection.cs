/*
 * Keeps an observable list of field wrappers in step with a UniqueLhFieldIdentifierCollection of
 * checked fields, in both directions. Adds and removes on CheckedFields create or drop wrappers
 * through the abstract CreateItem. AddItem and RemoveItem write back to CheckedFields. The
 * _checkedFieldsChangedInternally flag stops those write-backs from being handled again as outside
 * changes. Event handlers go through a WeakContainer, so the subscription to CheckedFields does
 * not keep this collection alive.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.Framework;
using CyroTix.Framework.Spring;
using ZalroNor.Context.Impl;
using CyroTix.Toolkit.Enums;

namespace CyroTix.Selection.Common.Wrappers
{
    public abstract class SelectionFieldWrapperCollection<TWrapper> : System.Collections.ObjectModel.ObservableCollection<TWrapper>
        where TWrapper : class, ISelectionFieldWrapper
    {
        private UniqueLhFieldIdentifierCollection _checkedFields;
        protected DictionaryAppContext RuleContext;
        private WeakContainer _weakContainer;
        private bool _checkedFieldsChangedInternally;

        public UniqueLhFieldIdentifierCollection CheckedFields
        {
            get { return _checkedFields; }
            // Unhooks the old collection before hooking the new one. Reusing the single
            // WeakContainer makes the delegates passed to -= match those added with +=.
            private set
            {
                if (_weakContainer == null)
                {
                    _weakContainer = new WeakContainer(this);
                }

                if (_checkedFields != null)
                {
                    _checkedFields.CollectionChanged -= _weakContainer.CheckedFieldsCollectionChangedWc;
                    _checkedFields.OnAddField -= _weakContainer.CheckedFieldsOnAddFieldWc;
                }

                _checkedFields = value;

                if (_checkedFields != null)
                {
                    _checkedFields.CollectionChanged += _weakContainer.CheckedFieldsCollectionChangedWc;
                    _checkedFields.OnAddField += _weakContainer.CheckedFieldsOnAddFieldWc;
                }
            }
        }

        /// <summary>
        /// Leaves CheckedFields null, so wrappers added later are not mirrored into any identifier
        /// collection.
        /// </summary>
        protected SelectionFieldWrapperCollection()
        {

        }

        protected SelectionFieldWrapperCollection(UniqueLhFieldIdentifierCollection checkedFields, DictionaryAppContext ruleContext)
        {
            RuleContext = ruleContext;
            CheckedFields = checkedFields;
        }

        public abstract TWrapper CreateItem(UniqueLhFieldIdentifier ident, AggregateFunction aggfunction = AggregateFunction.None);

        // weak event
        private class WeakContainer : WeakReference
        {
            /// <summary>
            /// Holds the owning collection only through the weak reference, so the checked-fields
            /// collection's event list does not root it.
            /// </summary>
            public WeakContainer(SelectionFieldWrapperCollection<TWrapper> target)
                : base(target)
            {

            }

            public void CheckedFieldsCollectionChangedWc(object sender, NotifyCollectionChangedEventArgs args)
            {
                var target = (SelectionFieldWrapperCollection<TWrapper>)Target;
                // If the owner has been collected, the next event from the collection detaches
                // both handlers from it instead of forwarding.
                if (IsAlive && target != null)
                {
                    target.CheckedFieldsCollectionChanged(args);
                }
                else
                {
                    var collection = sender as UniqueLhFieldIdentifierCollection;
                    if (collection != null)
                    {
                        collection.CollectionChanged -= CheckedFieldsCollectionChangedWc;
                        collection.OnAddField -= CheckedFieldsOnAddFieldWc;
                    }
                }
            }

            public void CheckedFieldsOnAddFieldWc(object sender, ObjectEventArgs e)
            {
                var target = (SelectionFieldWrapperCollection<TWrapper>)Target;
                if (IsAlive && target != null)
                {
                    target.CheckedFieldsOnAddField(e);
                }
                else
                {
                    var collection = sender as UniqueLhFieldIdentifierCollection;
                    if (collection != null)
                    {
                        collection.CollectionChanged -= CheckedFieldsCollectionChangedWc;
                        collection.OnAddField -= CheckedFieldsOnAddFieldWc;
                    }
                }
            }
        }

        private void CheckedFieldsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Ignores events caused by this collection's own AddIdent or RemoveIdent calls.
            if (_checkedFieldsChangedInternally)
            {
                return;
            }
            if (e.NewItems != null)
            {
                foreach (UniqueLhFieldIdentifier uniqueLhFieldIdentifier in e.NewItems)
                {
                    var wrp = CreateItem(uniqueLhFieldIdentifier);
                    if (wrp != null)
                    {
                        // CreateItem may return null; such identifiers get no wrapper.
                        AddItem(wrp);
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (UniqueLhFieldIdentifier identifier in e.OldItems)
                {
                    // Matches by the identifiers' string form and removes every matching wrapper.
                    // ToArray snapshots the matches so removing them does not disturb the
                    // enumeration.
                    foreach (var tbrp in this.Where(wrp => wrp.FieldIdentifier.ToString() == identifier.ToString()).ToArray())
                    {
                        RemoveItem(tbrp);
                    }
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset clears the wrappers directly, without going through RemoveItem.
                Clear();
            }
        }

        private void CheckedFieldsOnAddField(ObjectEventArgs e)
        {
            var ident = (UniqueLhFieldIdentifier)e.ObjEventArg;
            // Wraps the language or currency form of the added identifier rather than the
            // identifier itself.
            var wrp = CreateItem(ident.UniqueLhFieldIdentifierLangOrCurr);
            if (wrp != null)
            {
                AddItem(wrp);
            }
        }

        public void AddItem(TWrapper item)
        {
            base.Add(item);
            AddFieldIdentifier(item.FieldIdentifier);
        }

        public void RemoveItem(TWrapper item)
        {
            Remove(item);
            // The identifier leaves CheckedFields only when no remaining wrapper shares its core.
            // If two wrappers share a core, removing the first keeps the entry and removing the
            // second drops it.
            if (this.Count(element => element.FieldIdentifier.UniqueLhFieldIdentifierCore.ToString() == item.FieldIdentifier.UniqueLhFieldIdentifierCore.ToString()) == 0)
            {
                RemoveFieldIdentifier(item.FieldIdentifier);
            }
        }

        private void AddFieldIdentifier(UniqueLhFieldIdentifier ident)
        {
            if (CheckedFields == null)
            {
                return;
            }
            if (_checkedFieldsChangedInternally)
            {
                return;
            }
            // The flag is set only for the duration of the call, so the CollectionChanged event
            // raised by AddIdent is skipped by CheckedFieldsCollectionChanged.
            _checkedFieldsChangedInternally = true;
            CheckedFields.AddIdent(ident);
            _checkedFieldsChangedInternally = false;
        }

        private void RemoveFieldIdentifier(UniqueLhFieldIdentifier item)
        {
            if (CheckedFields == null)
            {
                return;
            }
            if (_checkedFieldsChangedInternally)
            {
                return;
            }
            _checkedFieldsChangedInternally = true;
            // Removes by the core identifier, matching how RemoveItem decided that no wrapper
            // still needs it.
            CheckedFields.RemoveIdent(item.UniqueLhFieldIdentifierCore);
            _checkedFieldsChangedInternally = false;
        }
    }
}
