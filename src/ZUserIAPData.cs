/*
 * User's IAP records
*/

using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Saved as an int in the useriapdata file, so the numbers must not change.
/// </summary>
public enum VerifyState
{
    UnVerified = 0,
    VerifiedSuccess = 1,
    VerifiedFailed = 2,
}

/// <summary>
/// One purchase, identified by its transaction id, with its receipt, server verification outcome
/// and dates; SaveToStream and LoadFromStream share one fixed binary field order.
/// </summary>
[Serializable]
public class ZUserIAPRecord
{
    private string mUnityId;
    private string mTransactionId;
    private string mStoreIdentifier;
    private string mReceipt;

    private VerifyState mServerVerifyState;
    private bool mIsValidToldByServer;

    private DateTime mPurchaseDate;
    private DateTime mExpirationDate;
    private DateTime mCancellationDate;

    /// <summary>
    /// Used by ZUserIAPData.Load and as the initial last-verified record; its strings stay null
    /// until LoadFromStream fills them.
    /// </summary>
    public ZUserIAPRecord()
    {
        mServerVerifyState = VerifyState.UnVerified;
        mIsValidToldByServer = false;
    }

    // Create record by Unity Receipt
    public ZUserIAPRecord(string unityId, string transactionId, string storeIdentifier, string receiptData)
    {
        mUnityId = unityId;
        mTransactionId = transactionId;
        mStoreIdentifier = storeIdentifier;
        mReceipt = receiptData;

        mServerVerifyState = VerifyState.UnVerified;
        mIsValidToldByServer = false;
    }

    /// <summary>
    /// Builds a record from server data alone; unity id and receipt stay null, and
    /// mServerVerifyState keeps its default of 0, which is UnVerified.
    /// </summary>
    public ZUserIAPRecord(string transactionId, string storeIdentifier, bool isValid, DateTime expirationDate)
    {
        mTransactionId = transactionId;
        mStoreIdentifier = storeIdentifier;
        mIsValidToldByServer = isValid;
        mExpirationDate = expirationDate;
    }

    public ZUserIAPRecord(string unityId, string transactionId, string storeIdentifier, string receiptData,
        DateTime purchaseDate, DateTime expirationDate, DateTime cancellationDate)
    {
        mUnityId = unityId;
        mTransactionId = transactionId;
        mReceipt = receiptData;
        mStoreIdentifier = storeIdentifier;

        mPurchaseDate = purchaseDate;
        mExpirationDate = expirationDate;
        mCancellationDate = cancellationDate;

        mServerVerifyState = VerifyState.UnVerified;
        mIsValidToldByServer = false;
    }

    public string UnityId
    {
        get
        {
            return mUnityId;
        }

        set
        {
            mUnityId = value;
        }
    }

    public string UnityReceipt
    {
        get { return mReceipt; }

        set { mReceipt = value; }
    }

    public string TransactionId
    {
        get { return mTransactionId; }
    }

    public string ProductId
    {
        get { return mStoreIdentifier; }
        set { mStoreIdentifier = value; }
    }

    public VerifyState ServerVerifyState
    {
        get { return mServerVerifyState; }
        set { mServerVerifyState = value; }
    }

    public bool IsValidToldByServer
    {
        get { return mIsValidToldByServer; }
        set { mIsValidToldByServer = value; }
    }

    public DateTime ExpirationDate
    {
        get
        {
            return mExpirationDate;
        }
        set
        {
            mExpirationDate = value;
        }
    }

    /// <summary>
    /// Overwrites all three dates unconditionally and always returns true, as do the other Update
    /// overloads.
    /// </summary>
    public bool Update(DateTime purchaseDate, DateTime expirationDate, DateTime cancellationDate)
    {
        mPurchaseDate = purchaseDate;
        mExpirationDate = expirationDate;
        mCancellationDate = cancellationDate;
        return true;
    }

    public bool Update(string unityId, string storeIdentifier, string receiptData)
    {
        mUnityId = unityId;
        mStoreIdentifier = storeIdentifier;
        mReceipt = receiptData;

        return true;
    }
    
    public bool Update(string unityId, string storeIdentifier, string receiptData,
        DateTime purchaseDate, DateTime expirationDate, DateTime cancellationDate)
    {
        mUnityId = unityId;
        mStoreIdentifier = storeIdentifier;
        mReceipt = receiptData;

        mPurchaseDate = purchaseDate;
        mExpirationDate = expirationDate;
        mCancellationDate = cancellationDate;
        return true;
    }

    /// <summary>
    /// A transaction id mismatch returns false and leaves the record untouched; on a match the
    /// record becomes VerifiedSuccess whether spi.active is true or false, and only
    /// IsValidToldByServer carries that flag.
    /// </summary>
    public bool UpdateByServerInfo(ZPurchaseLogic.ServerPurchaseInfo spi)
    {
        if (spi.transactionId != mTransactionId)
        {
            return false;
        }
        mExpirationDate = spi.expireDate;
        mIsValidToldByServer = spi.active;
        mServerVerifyState = VerifyState.VerifiedSuccess;

        return true;
    }

    public string GenerateDebugInfo()
    {
        return string.Format("{0} - {1} - serverVerify: {2} - isValid: {3} - ExpireDate:{4}",
            mStoreIdentifier, mTransactionId, mServerVerifyState, mIsValidToldByServer, mExpirationDate);
    }

    // Save to disk
    public bool SaveToStream(BinaryWriter bw)
    {
        // Null strings are written as empty, so a saved and reloaded record has "" where it had
        // null.
        bw.Write(mUnityId ?? string.Empty);
        bw.Write(mTransactionId ?? string.Empty);
        bw.Write(mStoreIdentifier ?? string.Empty);
        bw.Write(mReceipt ?? string.Empty);

        bw.Write((int)mServerVerifyState);
        bw.Write(mIsValidToldByServer);
        
        // 添加日期数据
        bw.Write(mPurchaseDate.ToBinary());
        // Dates go through ToBinary, which keeps DateTimeKind, so UTC values compared with
        // DateTime.UtcNow elsewhere stay UTC after reload.
        bw.Write(mExpirationDate.ToBinary());
        bw.Write(mCancellationDate.ToBinary());

        return true;
    }

    // Load from disk 
    public bool LoadFromStream(BinaryReader br, int version)
    {
        // Fields must be read in exactly the order SaveToStream writes them: four strings, an
        // Int32 state, a bool, then three Int64 dates; reordering either side misaligns every
        // later read in the file.
        mUnityId = br.ReadString();
        mTransactionId = br.ReadString();
        mStoreIdentifier = br.ReadString();
        mReceipt = br.ReadString();

        mServerVerifyState = (VerifyState)br.ReadInt32();
        mIsValidToldByServer = br.ReadBoolean();
        mPurchaseDate = DateTime.FromBinary(br.ReadInt64());
        mExpirationDate = DateTime.FromBinary(br.ReadInt64());
        mCancellationDate = DateTime.FromBinary(br.ReadInt64());
        return true;
    }
};



/// <summary>
/// Per-product subscription state: the latest known expiry and whether the server called the
/// purchase active; serialized as an Int64 date followed by a bool.
/// </summary>
public class ZUserIAPProductState
{
    public DateTime expirationDate;
    public bool isActiveToldByServer;

    public ZUserIAPProductState()
    {
    }

    public ZUserIAPProductState(DateTime expirationDate)
    {
        this.expirationDate = expirationDate;
        isActiveToldByServer = false;
    }

    public ZUserIAPProductState(DateTime expirationDate, bool isActiveToldByServer)
    {
        this.expirationDate = expirationDate;
        this.isActiveToldByServer = isActiveToldByServer;
    }

    public bool Save(BinaryWriter bw)
    {
        bw.Write(expirationDate.ToBinary());
        bw.Write(isActiveToldByServer);
        return true;
    }

    public bool Load(BinaryReader br, int fileVersion)
    {
        // Files older than version 3 hold no product states, so nothing is read and false is
        // returned with the stream position unchanged.
        if (fileVersion < 3)
        {
            return false;
        }
        expirationDate = DateTime.FromBinary(br.ReadInt64());
        isActiveToldByServer = br.ReadBoolean();
        return true;
    }

}

/// <summary>
/// Keeps a player's purchases in memory and in the useriapdata file. Every mutating method ends
/// with Save, which rewrites the whole file. In-memory records (_iapEntries) are not written; the
/// pending list, the last-verified record, both product-state maps and the transaction map are.
/// </summary>
public class ZUserIAPData
{
    /// <summary>
    /// Written first by Save; Load rejects anything below 2 and reads everything after the pending
    /// records only at 3 or above.
    /// </summary>
    public static readonly int DATA_VERSION = 3;

    private List<ZUserIAPRecord> _iapEntries = new List<ZUserIAPRecord>();
    /// <summary>
    /// A key means the transaction has been seen; its value turns true once a server response lists
    /// it.
    /// </summary>
    Dictionary<string, bool> _transactionVerifiedByServer = new Dictionary<string, bool>();

    /// <summary>
    /// Server-reported and receipt-derived states per product id, consulted in that order by
    /// HasActivePurchaseRecord.
    /// </summary>
    Dictionary<string, ZUserIAPProductState> _productStatesServer = new Dictionary<string, ZUserIAPProductState>();
    Dictionary<string, ZUserIAPProductState> _productStatesLocal = new Dictionary<string, ZUserIAPProductState>();

    /// <summary>
    /// Starts as an empty record so Save can always write this section.
    /// </summary>
    ZUserIAPRecord _lastVerifiedIAPRecord = new ZUserIAPRecord();

    /// <summary>
    /// The only records Save persists and Load restores.
    /// </summary>
    List<ZUserIAPRecord> _pendingVerifyIAPRecord = new List<ZUserIAPRecord>();

    public ZUserIAPRecord LastVerifiedIAPRecord
    {
        get { return _lastVerifiedIAPRecord; }
    }

    /// <summary>
    /// True as soon as the id is a key, including while its value is still false.
    /// </summary>
    public bool IsTransactionVerified(string transactionId)
    {
        return _transactionVerifiedByServer.ContainsKey(transactionId);
    }

    public List<string> GetVerifiedTransactionIds()
    {
        List<string> transIds = new List<string>();
        foreach(var tid in _transactionVerifiedByServer.Keys)
        {
            transIds.Add(tid);
        }

        return transIds;
    }

    /// <summary>
    /// Replaces the last-verified record, appends the same object to the pending list and saves. A
    /// transaction already in the map keeps its value, so a true flag is not reset; calling twice
    /// with one id queues two pending records.
    /// </summary>
    public bool UpdateLastVerifiedIAPRecord( string transactionId, string unityId, string storeIdentifier, string receipt)
    {
        _lastVerifiedIAPRecord = new ZUserIAPRecord(unityId, transactionId, storeIdentifier, receipt);

        _pendingVerifyIAPRecord.Add(_lastVerifiedIAPRecord);

        if (!_transactionVerifiedByServer.ContainsKey(transactionId))
        {
            _transactionVerifiedByServer[transactionId] = false;
        }

        Save();
        return true;
    }

    public int PendingVerifyIAPRecords
    {
        get { return _pendingVerifyIAPRecord.Count; }
    }

    public void ClearPendingVerifyIAPRecords()
    {
        _pendingVerifyIAPRecord.Clear();
        Save();
    }

    /// <summary>
    /// Keeps the latest expiry per product: with a stored expiry T, receipts expiring at T minus
    /// one day and T plus 30 days leave T plus 30 days. A null array returns without saving.
    /// </summary>
    public void UpdateByLocalReceipt(AppleInAppPurchaseReceipt[] appleReceipts)
    {
        if (appleReceipts == null)
        {
            return;
        }

        foreach(AppleInAppPurchaseReceipt appleReceipt in appleReceipts)
        {
            if (_productStatesLocal.ContainsKey(appleReceipt.productID))
            {
                if (_productStatesLocal[appleReceipt.productID].expirationDate < appleReceipt.subscriptionExpirationDate)
                {
                    _productStatesLocal[appleReceipt.productID].expirationDate = appleReceipt.subscriptionExpirationDate;
                }
            }
            else
            {
                _productStatesLocal[appleReceipt.productID] = new ZUserIAPProductState(appleReceipt.subscriptionExpirationDate);
            }
        }
        

        Save();
    }


    /// <summary>
    /// The active flag changes only together with a later expiry: with a stored expiry T, an entry
    /// expiring at T plus 30 days and active false replaces both fields, while one expiring at T
    /// leaves the state as it was. Every listed transaction is marked true regardless.
    /// </summary>
    public void UpdateByServerVerifyResponse(List<ZPurchaseLogic.ServerPurchaseInfo> purchaseInfos)
    {
        foreach(ZPurchaseLogic.ServerPurchaseInfo spi in purchaseInfos)
        {
            if (_productStatesServer.ContainsKey(spi.productId))
            {
                if (_productStatesServer[spi.productId].expirationDate < spi.expireDate)
                {
                    _productStatesServer[spi.productId].expirationDate = spi.expireDate;
                    _productStatesServer[spi.productId].isActiveToldByServer = spi.active;
                }
            }
            else
            {
                _productStatesServer[spi.productId] = new ZUserIAPProductState(spi.expireDate, spi.active);
            }

            _transactionVerifiedByServer[spi.transactionId] = true;
        }

        Save();
    }

    /// <summary>
    /// Reads a count, then that many key and state pairs; a state whose Load fails is dropped, but
    /// its key has already been consumed from the stream.
    /// </summary>
    public Dictionary<string, ZUserIAPProductState> LoadProductStateDict(BinaryReader br, int fileVersion)
    {
        Dictionary<string, ZUserIAPProductState> dt = new Dictionary<string, ZUserIAPProductState>();

        int count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string tid = br.ReadString();

            ZUserIAPProductState spi = new ZUserIAPProductState();
            if (!spi.Load(br, fileVersion))
            {
                continue;
            }

            dt[tid] = spi;
        }
        return dt;
    }

    /// <summary>
    /// Layout is an Int32 count, then per entry a string key, an Int64 date and a bool, matching
    /// LoadProductStateDict.
    /// </summary>
    public bool SaveProductStateDict(BinaryWriter bw, Dictionary<string, ZUserIAPProductState> dt)
    {
        bw.Write(dt.Count);
        foreach(var itor in dt.Keys)
        {
            bw.Write(itor);
            dt[itor].Save(bw);
        }

        return true;
    }

    /// <summary>
    /// Server states decide whenever there is at least one, needing both an active flag and an
    /// expiry after now (UTC). Local receipts count only when the server map is empty, so one
    /// inactive server product makes the result false even if a local receipt is still unexpired.
    /// </summary>
    public bool HasActivePurchaseRecord()
    {
        foreach (var iter in _productStatesServer.Keys)
        {
            if (!_productStatesServer[iter].isActiveToldByServer)
            {
                continue;
            }
            if (_productStatesServer[iter].expirationDate > DateTime.UtcNow)
            {
                return true;
            }
        }

        if (_productStatesServer.Count == 0)
        {
            foreach (var iter in _productStatesLocal.Keys)
            {
                if (_productStatesLocal[iter].expirationDate > DateTime.UtcNow)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Count and All cover _iapEntries only; pending records restored by Load are not included.
    /// </summary>
    public int Count
    {
        get {
            return _iapEntries.Count;
        }
    }

    public ZUserIAPRecord[] All
    {
        get { return _iapEntries.ToArray(); }
    }

    /// <summary>
    /// Records verified by the server and also reported valid; HasValidIAPAccess relies on this
    /// filter.
    /// </summary>
    public ZUserIAPRecord[] AllVerifiedValidRecords
    {
        get
        {
            return _iapEntries.FindAll(
                delegate(ZUserIAPRecord record)
                {
                    return record.ServerVerifyState == VerifyState.VerifiedSuccess
                        && record.IsValidToldByServer;
                }
                ).ToArray();
        }
    }

    public ZUserIAPRecord[] AllVerifiedRecords
    {
        get
        {
            return _iapEntries.FindAll(
                delegate (ZUserIAPRecord record)
                {
                    return record.ServerVerifyState == VerifyState.VerifiedSuccess;
                }
                ).ToArray();
        }
    }

    public ZUserIAPRecord[] AllUnverifiedRecords
    {
        get
        {
            return _iapEntries.FindAll(
                delegate (ZUserIAPRecord record)
                {
                    return record.ServerVerifyState == VerifyState.UnVerified;
                }
                ).ToArray();
        }
    }

    /// <summary>
    /// Read on every Save, Load and Clear.
    /// </summary>
    public string USERIAPDATA_FILE_NAME
    {
        get
        {
            return Application.persistentDataPath + "/useriapdata";
        }
    }

 
    // Add new record, this should be call after post to server successfully
    public bool AddIAPRecord(string transactionId, string unityId, string storeIdentifier, string receipt)
    {
        if (FindIAPRecordByTransactionId(transactionId) != null)
        {
            // update if exist
            return UpdateIAPRecord(transactionId, unityId, storeIdentifier, receipt);
        }

        Debug.Log("AddIAPRecord 1: UpdateLastVerifiedIAPRecord transactionId: " + transactionId);
        _iapEntries.Add(new ZUserIAPRecord(unityId, transactionId, storeIdentifier, receipt));
        Save();

        return true;
    }

    // Add new record, this should be called from server response to client
    public bool AddIAPRecord(string unityId, string transactionId, string storeIdentifier, string receipt, 
        DateTime purchaseDate, DateTime expirationDate, DateTime cancellationDate)
    {
        if (FindIAPRecordByTransactionId(transactionId) != null)
        {
            Debug.LogError(string.Format("IAP Record of {0} exist, update record with new param", transactionId));
            // update if exist
            return UpdateIAPRecord(transactionId, unityId, storeIdentifier, receipt, purchaseDate, expirationDate, cancellationDate);
        }
        
        _iapEntries.Add(new ZUserIAPRecord(unityId, transactionId, storeIdentifier, receipt,
            purchaseDate, expirationDate, cancellationDate));
       
        Debug.Log(string.Format("AddIAPRecord succeed for product: {0} transaction: {1}, current IAP record Count: {2}",
            storeIdentifier, transactionId, _iapEntries.Count));
        Save();

        return true;
    }

    // Update existing one
    public bool UpdateIAPRecord(string transactionId, string unityId, string storeIdentifier, string receipt)
    {
        ZUserIAPRecord uir = FindIAPRecordByTransactionId(transactionId);

        if (uir == null || uir.TransactionId != transactionId)
        {
            return false;
        }

        uir.Update(unityId, storeIdentifier, receipt);

        Save();
        return true;
    }

    // Update exist one from server response
    public bool UpdateIAPRecord(string transactionId, DateTime purchaseDate, DateTime expirationDate, DateTime cancellationDate)
    {
        ZUserIAPRecord uir = FindIAPRecordByTransactionId(transactionId);

        if (uir == null || uir.TransactionId != transactionId)
        {
            return false;
        }

        uir.Update(purchaseDate, expirationDate, cancellationDate);

        Save();
        return true;
    }

    public bool UpdateIAPRecord(string transactionId, string unityId, string storeIdentifier, string receipt,
        DateTime purchaseDate, DateTime expirationDate, DateTime cancellationDate)
    {
        ZUserIAPRecord uir = FindIAPRecordByTransactionId(transactionId);

        if (uir == null || uir.TransactionId != transactionId)
        {
            return false;
        }

        uir.Update(unityId, storeIdentifier, receipt, purchaseDate, expirationDate, cancellationDate);

        Save();

        return true;
    }

    /// <summary>
    /// A false result marks the record VerifiedFailed, which excludes it from both access checks in
    /// HasValidIAPAccess.
    /// </summary>
    public bool UpdateIAPRecordVerifyResultFromServer(string transactionId, bool serverVerifyResult)
    {
        ZUserIAPRecord uir = FindIAPRecordByTransactionId(transactionId);

        if (uir == null || uir.TransactionId != transactionId)
        {
            return false;
        }

        uir.ServerVerifyState = serverVerifyResult ? VerifyState.VerifiedSuccess : VerifyState.VerifiedFailed;
      
        Save();

        return true;
    }

    /// <summary>
    /// Sorts a copy, not _iapEntries; the comparator swaps its operands, so the latest expiry is
    /// logged first.
    /// </summary>
    public void Dump()
    {
        ZUserIAPRecord[] records = _iapEntries.ToArray();
        ArrayExtensions.StableSort(records, delegate (ZUserIAPRecord lhs, ZUserIAPRecord rhs)
        {
           return rhs.ExpirationDate.CompareTo(lhs.ExpirationDate);
        });

        Debug.Log("Local IAP Record: " + records.Length);

        int idx = 0;
        foreach (var itor in records)
        {
            Debug.Log(string.Format("{0}/{1}, productid: {2} transactionid: {3}", idx + 1, records.Length, itor.ProductId, itor.TransactionId));
            idx++;
        }
    }

    /// <summary>
    /// Records unknown locally are appended from the server data and do not set isUpdated, so a
    /// response made only of new records causes no Save; the method always returns true.
    /// </summary>
    public bool UpdateIAPRecordWithServerResponse(List<ZPurchaseLogic.ServerPurchaseInfo> purchaseInfos)
    {
        bool isUpdated = false;

        for(int i=0;i<purchaseInfos.Count; i++)
        {
            var spi = purchaseInfos[i];
            ZUserIAPRecord uir = FindIAPRecordByTransactionId(purchaseInfos[i].transactionId);

            if (null == uir)
            {
                _iapEntries.Add(new ZUserIAPRecord(spi.transactionId, spi.productId, spi.active, spi.expireDate));
                Debug.LogError(string.Format("local does not exist this record. insert instead of update server info{0}, local have {1} iap records",
                    spi.transactionId, _iapEntries.Count));
                continue;
            }
            isUpdated = uir.UpdateByServerInfo(spi) ? true : isUpdated;
        }

        if (isUpdated)
        {
            Save();
        }
        return true;
    }

    // Find the record by transaction id
    public ZUserIAPRecord FindIAPRecordByTransactionId(string transactionId)
    {
        foreach (var iter in _iapEntries)
        {
            if (iter.TransactionId == transactionId)
            {
                return iter;
            }
        }
        return null;
    }

    // Check if user have not expired IAP access
    public bool HasValidIAPAccess()
    {
        ZUserIAPRecord[] records = AllVerifiedValidRecords;

        foreach (var itor in records)
        {
            if (itor.ExpirationDate > DateTime.UtcNow)
            {
                return true;
            }
        }       

        if (records.Length == 0)
        {
            ZUserIAPRecord[] unverifyRecords = AllUnverifiedRecords;

            foreach (var itor in unverifyRecords)
            {
                if (itor.ExpirationDate > DateTime.UtcNow)
                {
                    return true;
                }
            }
        }
        
        return false;
    }

    public bool AlreadyPurchased
    {
        get { return HasActivePurchaseRecord(); }
    }

    public string GenerateProductPurchaseStateInfo()
    {
        string infoStr = "Local Status: \n";
        infoStr = infoStr + "Current UTC time is: " + DateTime.UtcNow.ToString() + " IAP Access is: " + (AlreadyPurchased) + "\n";

        foreach (var itor in _productStatesLocal.Keys)
        {
            infoStr += string.Format("{0} - {1} - {2}\n", itor, _productStatesLocal[itor].expirationDate, _productStatesLocal[itor].isActiveToldByServer);
        }

        infoStr += "Server status: \n";
        foreach (var itor in _productStatesServer.Keys)
        {
            infoStr += string.Format("{0} - {1} - {2}\n", itor, _productStatesServer[itor].expirationDate, _productStatesServer[itor].isActiveToldByServer);
        }

        return infoStr;
    }

    /// <summary>
    /// Type 2 returns the product-state report, 0 lists every record, and any other value lists
    /// only verified records; the lists are sorted latest expiry first.
    /// </summary>
    public string GenerateDebugInfo(int type)
    { 
        if (type == 2)
        {
            return GenerateProductPurchaseStateInfo();
        }

        ZUserIAPRecord[] uiRecords = null;
        if (type == 0)
        {
            uiRecords = _iapEntries.ToArray();
        }
        else
        {
            uiRecords = AllVerifiedRecords;
        }

        ArrayExtensions.StableSort(uiRecords, delegate (ZUserIAPRecord lhs, ZUserIAPRecord rhs)
        {
            return rhs.ExpirationDate.CompareTo(lhs.ExpirationDate);
        });

        string infoStr = string.Format("\nTotal Iap Records: {0} \n", uiRecords.Length);
        infoStr = infoStr + "Current UTC time is: " + DateTime.UtcNow.ToString() + " IAP Access is: " + (AlreadyPurchased) + "\n";
        for(int i = 0; i < uiRecords.Length; i++)
        {
            infoStr = infoStr + uiRecords[i].GenerateDebugInfo() + "\n";
        }

        return infoStr;
    }


    /// <summary>
    /// With bDelete false only memory is reset, so the next Save rewrites the file from the emptied
    /// collections.
    /// </summary>
    public void Clear(bool bDelete)
    {
        _iapEntries.Clear();

        _productStatesLocal.Clear();
        _productStatesServer.Clear();
        _transactionVerifiedByServer.Clear();

        if (bDelete && File.Exists(USERIAPDATA_FILE_NAME))
        {
            System.IO.File.Delete(USERIAPDATA_FILE_NAME);
        }
    }


    public bool Load()
    {
        try
        {
            Debug.Log("Load user iap data from file: " + USERIAPDATA_FILE_NAME);
            // A missing file makes File.Open throw, which the catch turns into a logged false.
            using (FileStream fs2 = File.Open(USERIAPDATA_FILE_NAME, FileMode.Open))
            {
                // New binary write system
                BinaryReader br2 = new BinaryReader(fs2); // Streams binary data from disk
                int fileVersion = br2.ReadInt32();
                // Returns false after reading only the version number, leaving all collections
                // unchanged.
                if (fileVersion < 2)
                {
                    return false;
                }

                // read data
                int count = br2.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    ZUserIAPRecord uir = new ZUserIAPRecord();
                    if (!uir.LoadFromStream(br2, fileVersion))
                    {
                        continue;
                    }
                    // Loaded records go into the pending list and are appended to what it already
                    // holds, not into _iapEntries.
                    _pendingVerifyIAPRecord.Add(uir);
                }

                // Version 2 files end after the pending records, so the method returns true with
                // product states and transactions untouched.
                if (fileVersion >= 3)
                {
                    // last verified product;
                    _lastVerifiedIAPRecord.LoadFromStream(br2, fileVersion);

                    // product states
                    _productStatesLocal = LoadProductStateDict(br2, fileVersion);
                    // The product-state maps are replaced, while the transaction map below is
                    // merged into existing keys.
                    _productStatesServer = LoadProductStateDict(br2, fileVersion);

                    //transactions and verified status;
                    count = br2.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string tid = br2.ReadString();
                        _transactionVerifiedByServer[tid] = br2.ReadBoolean();
                    }

                    Debug.Log(string.Format("Read Purchase state local {0} items, server {1} items, verfied transaction {2} items, {3} pending verify items",
                        _productStatesLocal.Count, _productStatesServer.Count, _transactionVerifiedByServer.Count, _pendingVerifyIAPRecord.Count));
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }
    }

    public bool Save()
    {
        try
        {
            // File.Create truncates any existing file, so each call rewrites the full state. The
            // write order must mirror Load: version, pending records, last-verified record, local
            // states, server states, then the transaction map.
            using (FileStream fs2 = File.Create(USERIAPDATA_FILE_NAME))
            {
                // New simpler file write system
                BinaryWriter bw2 = new BinaryWriter(fs2); // Streams binary data to disk

                // data version
                bw2.Write(DATA_VERSION);

                // only save pending record, verified record will get from server
                int pendingRecordCount = _pendingVerifyIAPRecord.Count;
                bw2.Write(pendingRecordCount);
                for (int i = 0; i < _pendingVerifyIAPRecord.Count; i++)
                {
                    _pendingVerifyIAPRecord[i].SaveToStream(bw2);
                }

                // last verified product;
                _lastVerifiedIAPRecord.SaveToStream(bw2);

                // product states
                SaveProductStateDict(bw2, _productStatesLocal);
                SaveProductStateDict(bw2, _productStatesServer);

                //transactions and verified status;
                bw2.Write(_transactionVerifiedByServer.Count);
                foreach (var itor in _transactionVerifiedByServer.Keys)
                {
                    bw2.Write(itor);
                    bw2.Write(_transactionVerifiedByServer[itor]);
                }
            }
            return true;
        }
        catch (Exception e)
        {
            // A failed write is logged and reported as false; the in-memory state is unaffected.
            Debug.LogError("Failed to save userdata: " + e.Message);
            return false;
        }
    }

};
