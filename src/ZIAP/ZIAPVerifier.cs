/*
 * Base class for receipt verifiers that report a ZIAPServerVerifyResult and a message through a
 * callback. Create picks the subclass: the always-success verifier in the editor, the subscription
 * verifier for subscription products elsewhere, and an ArgumentException for any other product
 * type. Subclasses implement Verify and report through OnFinshVerify, which calls the callback at
 * most once.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Networking;

namespace ZIAP
{
    public abstract class ZIAPVerifier
    {
        protected string _unityReceipt = string.Empty;
        protected Action<ZIAPServerVerifyResult, string> _onFinish;
        protected Product _product;

        public ZIAPVerifier(Product product, string unityReceipt, Action<ZIAPServerVerifyResult, string> onFinish)
        {
            _product = product;
            _unityReceipt = unityReceipt;
            _onFinish = onFinish;
        }

        public static ZIAPVerifier Create(Product product, string unityReceipt, Action<ZIAPServerVerifyResult, string> onFinish)
        {
            if (Application.isEditor)
            {
                return new ZIAPVerifierAlwaysSuccess(product, unityReceipt, onFinish);
            }

            // Only subscription products have a device verifier; other types reach the throw
            // below.
            switch (product.definition.type)
            {
                case ProductType.Subscription:
                    return new ZIAPVerifierSubscription(product, unityReceipt, onFinish);
            }
            throw new ArgumentException("Unsupported ProductType");
        }

        /// <summary>
        /// Clearing _onFinish after the first call makes any later report do nothing.
        /// </summary>
        protected void OnFinshVerify(ZIAPServerVerifyResult result, string data)
        {
            if (_onFinish != null)
                _onFinish(result, data);
            _onFinish = null;
        }

        public abstract void Verify();
    }
}
