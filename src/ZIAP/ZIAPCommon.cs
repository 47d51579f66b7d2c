/*
 * Tracks the purchases of one store session until each has a result. ZIAPProduct pairs a product
 * id with its store type for configuring the catalog. Each ZPayout starts pending and becomes
 * finished once Finish records its error and data. ZPayoutCollection holds the payouts of one
 * session together with the entrance that opened it. It matches results to payouts by transaction
 * id or by product id, and reports the session done when no payout is still pending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Networking;

namespace ZIAP
{
    public struct ZIAPProduct
    {
        public string id;
        public ProductType productType;

        public ZIAPProduct(string id, ProductType productType)
        {
            this.id = id;
            this.productType = productType;
        }
    }


    public class ZPayout
    {
        /// <summary>
        /// A new payout is pending with no error until Finish is called; transactionId may be null
        /// or empty here and can be filled in later.
        /// </summary>
        public ZPayout(string productId, string transactionId, ProductType type)
        {
            this.productId = productId;
            this.transactionId = transactionId;
            this.type = type;
            this.error = ZIAPError.NONE;
            _isPendding = true;
        }

        public string transactionId { get; private set; }
        public string productId { get; private set; }
        public ZIAPError error { get; private set; }
        public ProductType type { get; private set; }
        public string data { get; private set; }

        private bool _isPendding = false;

        public void UpdateTransactionId(string transactionId)
        {
            this.transactionId = transactionId;
        }

        public void Finish(ZIAPError error, string data)
        {
            _isPendding = false;
            this.error = error;
            this.data = data;
        }

        public bool IsFinished()
        {
            return !_isPendding;
        }
    }

    public class ZPayoutCollection
    {
        public ZPayoutCollection(ZIAPEntrance entrance)
        {
            _entrance = entrance;
            _payouts = new List<ZPayout>();
        }

        public ZIAPEntrance entrance { get { return _entrance; } }

        public List<ZPayout> all { get { return _payouts; } }

        /// <summary>
        /// Gives a transaction id to the first payout of this product that has none yet; later
        /// payouts of the same product keep theirs empty, and nothing happens if no payout matches.
        /// </summary>
        public void UpdatePayoutTranslation(string productId, string transactionId)
        {
            foreach (ZPayout p in _payouts)
            {
                if (p.productId == productId && string.IsNullOrEmpty(p.transactionId))
                {
                    p.UpdateTransactionId(transactionId);
                    Debug.LogFormat("[IAP] updatePayoutTranslation {0}({1})", productId, transactionId);
                    break;
                }
            }
        }

        public void AddPayout(string productId, string transactionId, ProductType type)
        {
            Debug.LogFormat("[IAP] AddPayout {0}({1}) to collection", productId, transactionId);
            _payouts.Add(new ZPayout(productId, transactionId, type));
        }

        /// <summary>
        /// Finishes the first unfinished payout with a matching product id, so two payouts for the
        /// same product are finished one after the other.
        /// </summary>
        public void FinishPayoutByProductId(string productId, ZIAPError error, string data)
        {
            for (int i = 0; i < _payouts.Count; i++)
            {
                if (_payouts[i].productId == productId && !_payouts[i].IsFinished())
                {
                    _payouts[i].Finish(error, data);
                    Debug.LogFormat("[IAP] finish one payout with productId {0}({1}) to collection", productId, _payouts[i].transactionId);
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike the product-id lookup, this takes the first payout with an equal transaction id
        /// even if it is already finished, and replaces its error and data.
        /// </summary>
        public void FinishPayoutByTranslationId(string transactionId, ZIAPError error, string data)
        {
            for (int i = 0; i < _payouts.Count; i++)
            {
                if (_payouts[i].transactionId == transactionId)
                {
                    _payouts[i].Finish(error, data);
                    Debug.LogFormat("[IAP] finish one payout with transactionId {0}({1}) to collection", _payouts[i].productId, transactionId);
                    break;
                }
            }
        }

        /// <summary>
        /// An empty collection counts as finished, so a session with no payouts never counts as
        /// open.
        /// </summary>
        public bool isFinished()
        {
            foreach (ZPayout p in _payouts)
            {
                if (!p.IsFinished())
                    return false;
            }
            return true;
        }

        public ZIAPEntrance _entrance;
        private List<ZPayout> _payouts;
    }
}
