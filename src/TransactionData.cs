/*
 * Keeps the list of stored purchase transactions and marks itself dirty when one is added or
 * changes state. AttemptSave writes the saved transaction data to disk only while dirty. Loading
 * appends the entries read from a persisted dictionary. Lookups and updates scan the list in order
 * and act on the first entry with a matching transaction id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TransactionData : TalviNia.PersistenceManager.IPersistentDataObject
{
	public List<StoredTransaction> storedTransactions;
	
	/// <summary>
	/// Set by AddTransaction and UpdateTransaction and cleared only after AttemptSave writes;
	/// loading does not set it.
	/// </summary>
	private bool dirty = false;
	
	private bool verbose = true;
	
	public TransactionData()
	{
		storedTransactions = new List<StoredTransaction>();
	}
	
	public void AddTransaction(StoredTransaction newTransaction)
	{
		storedTransactions.Add(newTransaction);
		
		dirty = true;
		
		if( verbose )
		{
			Debug.Log("[TransactionData] StoredTransationData: Added item "+newTransaction.itemId);	
		}
	}
	
	public StoredTransaction GetTransaction(string transactionId)
	{
		int numTrans = storedTransactions.Count;
		
		for ( int i = 0; i<numTrans; ++i ) 
		{
			StoredTransaction trans = storedTransactions[i];
			if ( trans.transactionId == transactionId )
			{
				return trans;
			}
		}
		
		return null;
	}
	
	public bool UpdateTransaction(string transactionId, StoredTransactionState newState)
	{
		int numTrans = storedTransactions.Count;
		
		for ( int i = 0; i<numTrans; ++i )
		{
			StoredTransaction trans = storedTransactions[i];
			if ( trans.transactionId == transactionId )
			{
				if ( verbose )
				{
					Debug.Log("[TransactionData] Updating transaction from "+(StoredTransactionState)(trans.transactionState)+" to "+newState);	
				}
				trans.transactionState = (int)newState;
				dirty = true;
				
				return true;
			}
		}
		
		if( verbose )
		{
			Debug.Log("[TransactionData] UpdateTransaction: Failed to find requested transaction");
		}
		
		return false;
	}
	
	/// <summary>
	/// Starts revalidation for the first transaction whose state value is 0 and returns true at
	/// once. Any further such transaction needs another call, and since the state is not changed
	/// here, a repeat call before it is updated picks the same one.
	/// </summary>
	public bool CheckForUnfinishedTransactions(TalviNia.StoreCallbacks.RevalidationCompleteCallback revalidationCompleteCallback)
	{
		int numTrans = storedTransactions.Count;
		
		for ( int i = 0; i<numTrans; ++i ) 
		{
			StoredTransaction trans = storedTransactions[i];
			if ( trans.transactionState == 0 )
			{
				TalviNia.StoreManager.Instance.RevalidateTransaction(trans, revalidationCompleteCallback);
				return true;
			}
		}
		
		return false;
	}
	
	public void OnLoadPersistentData(System.Object data, Int32 version)
	{
		Dictionary<string,System.Object> dictionary = data as Dictionary<string,System.Object>;
		if( verbose )
		{
			Debug.Log("[TransactionData] Loading transaction data");
		}
		
		if ( dictionary != null ) 
		{
			// Merge old and new transaction data
			System.Object[] transactions = dictionary["storedTransactions"] as System.Object[];
			
			// Expects "storedTransactions" to hold an object array of dictionaries. A missing key
			// throws, and a value of another type leaves transactions null, so Length throws.
			int numTrans = transactions.Length;
			if( verbose )
			{
				Debug.Log("[TransactionData] Found transaction dictionary with "+numTrans+" entries");	
			}
			
			for ( int i = 0; i < numTrans; i++) 
			{
				System.Object transaction = transactions[i];
				
				Dictionary<string,System.Object> iDictionary = transaction as Dictionary<string,System.Object>;
				string _itemId = Convert.ToString(iDictionary["itemId"]);
				string _productId = Convert.ToString(iDictionary["productId"]);
				string _transactionId = Convert.ToString(iDictionary["transactionId"]);
				string _transactionReceipt = Convert.ToString(iDictionary["transactionReceipt"]);
				int _transactionState = Convert.ToInt32(iDictionary["transactionState"]);
				
				if( verbose )
				{
					Debug.Log("[TransactionData] Found stored transaction "+i+": "+(StoredTransactionState)_transactionState);	
				}
				
				StoredTransaction newTransaction = new StoredTransaction(_itemId, _productId, _transactionId, _transactionReceipt, (StoredTransactionState)_transactionState);
				// Entries are appended to whatever is already in the list, with no check for a
				// repeated transaction id.
				storedTransactions.Add(newTransaction);
			}
		}
	}
	
	public void AttemptSave()
	{
		if( dirty )
		{
			if( verbose )
			{
				Debug.Log("[TransactionData] Saving TransactionData. Number of transactions: "+storedTransactions.Count);	
			}
			// Writes the object held in the game's saved data to the persistence path plus
			// "Transactions.dat", and clears dirty only after that call returns.
			TalviNia.PersistenceManager.Instance.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + "Transactions.dat", GameManager.Instance.SavedData.StoredTransactionData);
			dirty = false;
		}
	}
}
