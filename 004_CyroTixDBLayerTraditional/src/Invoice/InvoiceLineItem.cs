/*
 * Computes an invoice line's money breakdown once, in the constructor, from a base amount and
 * three optional percentages. Each step builds on the one before it, and every property is
 * read-only afterwards.
 */
using System;

namespace CyroTix.DBLayer.Traditional.Invoice
{
    [Serializable]
    public class InvoiceLineItem
    {
        /// <summary>
        /// Amount in currency ohne percentages
        /// </summary>
        public decimal? Amount { get; private set; }
        /// <summary>
        /// discount percentage 0-100
        /// </summary>
        public decimal? Discount { get; private set; }
        /// <summary>
        /// tradeDiscount percentage 0-100
        /// </summary>
        public decimal? TradeDiscount { get; private set; }
        /// <summary>
        /// Amount in currency - net
        /// </summary>
        public decimal Net { get; private set; }
        /// <summary>
        /// vat percentage 0-100
        /// </summary>
        public decimal? Vat { get; private set; }
        /// <summary>
        /// Amount in currency - gross
        /// </summary>
        public decimal Gross { get; private set; }

        public decimal DiscountAmount { get; private set; }
        public decimal TradeDiscountAmount { get; private set; }
        public decimal VatAmount { get; private set; }


        public readonly bool IsCalculated = true;

        public InvoiceLineItem(decimal? amount, decimal? discount, decimal? tradeDiscount, decimal? vat) {
            Amount = amount;
            Discount = discount;
            TradeDiscount = tradeDiscount;
            Vat = vat;
            
            // A missing percentage counts as 0, and a missing Amount makes every derived value 0.
            // Example: amount 100, discount 10, trade discount 5 and VAT 20 give DiscountAmount
            // 10, TradeDiscountAmount 4.5, Net 85.5, VatAmount 17.1 and Gross 102.6.
            DiscountAmount = Amount.HasValue ? Amount.Value * (Discount.HasValue ? Discount.Value / 100 : 0) : 0;
            // The trade discount applies to the amount left after the first discount, not to the
            // full amount.
            TradeDiscountAmount = Amount.HasValue ? (Amount.Value - DiscountAmount) * (TradeDiscount.HasValue ? TradeDiscount.Value / 100 : 0) : 0;
            Net = Amount.HasValue ? Amount.Value - DiscountAmount - TradeDiscountAmount : 0;
            VatAmount = Amount.HasValue ? Net * (Vat.HasValue ? Vat.Value / 100 : 0) : 0;
            Gross = Amount.HasValue ? Net + VatAmount : 0;
        }
    }
}
