/*
 * Totals the amounts, discounts, net, VAT and gross of only the line items that are calculated and
 * have an amount; the constructor computes everything once and the results are read-only
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyroTix.DBLayer.Traditional.Invoice
{
    public class InvoiceLineItemSummary
    {
        /// <summary>
        /// The constructor always sets this to true, even when no line qualifies.
        /// </summary>
        public readonly bool IsCalculated = false;
        public decimal? SumAmount { get; private set; }
        public decimal? SumDiscount { get; private set; }
        public decimal? SumTradeDiscount { get; private set; }
        public decimal? SumNet { get; private set; }
        public decimal? SumVat { get; private set; }
        public decimal? SumGross { get; private set; }
        public InvoiceLineItemSummary(IEnumerable<InvoiceLineItem> invoiceLineItems)
        {
            List<InvoiceLineItem> calculatedInvoiceLineItems = invoiceLineItems.Where(i => i.IsCalculated && i.Amount.HasValue).ToList();
            IsCalculated = true;
            // With no qualifying lines, every sum stays null rather than zero.
            if (calculatedInvoiceLineItems.Count == 0)
            {
                return;
            }
            SumAmount = calculatedInvoiceLineItems.Select(x => x.Amount).Sum();
            // A null discount or VAT on a line is skipped, so it counts as zero.
            SumDiscount = calculatedInvoiceLineItems.Sum(x => x.DiscountAmount);
            SumTradeDiscount = calculatedInvoiceLineItems.Sum(x => x.TradeDiscountAmount);
            // Net is amount minus both discounts; for example, 100 - 5 - 3 gives 92.
            SumNet = SumAmount - SumDiscount - SumTradeDiscount;
            SumVat = calculatedInvoiceLineItems.Sum(x => x.VatAmount);
            SumGross = SumNet + SumVat;
        }
    }
}
