/*
 * Turns a mobile field definition into its editing view and wraps that view in a container row for
 * a card page. CreateByField is the only public entry. It first chooses a control from the field's
 * type, handing each control the same model adapter, field and read-only flag. It then wraps the
 * control, giving table selectors a SetTableItemsDecorator and all other controls a plain
 * EntryFieldContainer. The factory holds no state, so calls can come in any order.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Controls.Catalog;
using CyroTix.Mobile.UI.Controls.DateTime;
using CyroTix.Mobile.UI.Controls.Duration;
using CyroTix.Mobile.UI.Controls.Email;
using CyroTix.Mobile.UI.Controls.Numeric;
using CyroTix.Mobile.UI.Controls.Password;
using CyroTix.Mobile.UI.Controls.Phone;
using CyroTix.Mobile.UI.Controls.Signature;
using CyroTix.Mobile.UI.Controls.Symbol;
using CyroTix.Mobile.UI.Controls.TableSelector;
using CyroTix.Mobile.UI.Controls.TextEditor;
using CyroTix.Mobile.UI.Controls.Url;
using CyroTix.Mobile.UI.Pages.Card.Model;

using Xamarin.Forms;

namespace CyroTix.Mobile.Model {
    public static class UiControlFactory {
        /// <summary>
        /// The control is built before the container because the choice of container depends on the
        /// control's runtime type; the separator line passes through untouched to the container.
        /// </summary>
        public static EntryFieldContainer CreateByField(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode, EntryFieldSeparatorLine separatorLine) {
            return CreateFieldControl(CreateEntryControl(model, mobileField, isReadOnlyMode), model, separatorLine);
        }

        /// <summary>
        /// Picks the control by field type. Types not listed here fall back to a plain FieldEntry.
        /// </summary>
        private static View CreateEntryControl(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode) {
            // Wenn das Feld zu einem Katalog gehört in ein DropDown umwandeln
            var fieldType = mobileField.Field.FieldType;
            var field     = mobileField.Field;

            // Every branch returns a new control and none returns null, so CreateFieldControl
            // always receives a view.
            switch (fieldType) {
                case FieldType.String: {
                    // A String field with a catalog gets a CatalogEntry; only when Catalog is null
                    // does it get the plain FieldEntry that unknown types also get.
                    if (field.Catalog != null) {
                        return new CatalogEntry(model, mobileField, isReadOnlyMode);
                    }

                    return new FieldEntry(model, mobileField, isReadOnlyMode);
                }

                    // SmallNumber uses NumericIntEntry and Number uses NumericLongEntry, so each
                    // control's range is one size wider than its field.
                    case FieldType.SmallNumber:
                        return new NumericIntEntry(model, mobileField, isReadOnlyMode);
                    case FieldType.Number:
                        return new NumericLongEntry(model, mobileField, isReadOnlyMode);
                    case FieldType.Decimal:
                        return new DecimalEntry(model, mobileField, isReadOnlyMode);
                    case FieldType.Currency:
                        return new CurrencyEntry(model, mobileField, isReadOnlyMode);
                    case FieldType.Memo:
                        return new EditorEntry(model, mobileField, isReadOnlyMode);
                    case FieldType.Date:
                        return new DatePickerEntry(model, mobileField, isReadOnlyMode);
                    case FieldType.Time:
                        return new TimePickerEntry(model, mobileField, isReadOnlyMode);
                    case FieldType.Duration:
                        return new DurationEntry(model, mobileField, isReadOnlyMode);
                    // Definition-catalogue fields use DefCatDropDown.
                    case FieldType.DefCat:
                        return new DefCatDropDown(model, mobileField, isReadOnlyMode);
                    case FieldType.EMail:
                        return new EmailControl(model, mobileField, isReadOnlyMode);
                    case FieldType.Telephone:
                        return new PhoneNumberControl(model, mobileField, isReadOnlyMode);
                    case FieldType.Url:
                        return new UrlControl(model, mobileField, isReadOnlyMode);
                    case FieldType.Password:
                        return new PasswordEntry(model, mobileField, isReadOnlyMode);
                    case FieldType.TableSelector:
                        return new TableSelectorControl(model, mobileField, isReadOnlyMode);
                    case FieldType.Symbol:
                        return new SymbolControl(model, mobileField, isReadOnlyMode);
                    // Image fields are edited with a SignatureControl, not a FieldEntry.
                    case FieldType.Image:
                        return new SignatureControl(model, mobileField, isReadOnlyMode);
                    default:
                        return new FieldEntry(model, mobileField, isReadOnlyMode);
            }
        }

        /// <summary>
        /// The `is` test matches a TableSelectorControl or any subclass of it, and that view is
        /// wrapped in a SetTableItemsDecorator, which is itself returned as an EntryFieldContainer;
        /// every other view gets the base container.
        /// </summary>
        private static EntryFieldContainer CreateFieldControl(View fieldView, CardModelAdapter modelAdapter, EntryFieldSeparatorLine separatorLine) {
            if (fieldView is TableSelectorControl) {
                return new SetTableItemsDecorator(fieldView, modelAdapter, separatorLine);
            }

            return new EntryFieldContainer(fieldView, modelAdapter, separatorLine);
        }
    }
}
