/*
 * Keeps the parts chosen for a bot, with at most one part per socket, and tracks their total price
 * against a starting coin amount. Every change recomputes the cost from all parts in the cart and
 * raises CartChangeEvent with the new total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public delegate void ShoppingCartChangedHandler(object source, int cost);

public class ShoppingCart : MonoBehaviour 
	
{
	public event ShoppingCartChangedHandler CartChangeEvent;
	public int cost
	{
		get
		{
			return _cost;

		}
	}
	
	/// <summary>
	/// Set by InitBank; GetRemainingCoins subtracts the cart cost from it without clamping, so the
	/// result can be negative.
	/// </summary>
	private int _startingBank;
	
	private int _cost;
	
	/// <summary>
	/// Maps socket id to PartData; adding a part for an occupied socket replaces the old one.
	/// </summary>
	private Hashtable _socketHash;
	
	private void Start ()
	{
	}
	
	private void Awake ()
	{
		_cost = 0;
		_socketHash = new Hashtable();

	}
		
	private void OnDestroy ()
	{

	}
	
	public void InitBank( int coins )
	{
		_startingBank = coins;
	}
	
	/// <summary>
	/// E.g. a bank of 500 with parts priced 120 and 80 leaves 300.
	/// </summary>
	public int GetRemainingCoins()
	{
		return _startingBank - _cost;
	}
	
	/// <summary>
	/// Order follows Hashtable enumeration, not the order in which parts were added.
	/// </summary>
	public List<PartData> GetParts()
	{
		List<PartData> parts = new List<PartData>();
		foreach( DictionaryEntry entry in _socketHash )
		{
			parts.Add( entry.Value as PartData);
		}
		
		return parts;
	}
	
	public void AddPart( PartData part )
	{
		// The existing entry is removed first because Hashtable.Add throws on a duplicate key.
		RemoveSocket(part.socketId);

		_socketHash.Add(part.socketId, part);
		
		UpdateCart();

	}
		
	public void RemovePart( PartData part )
	{
		PartData test = (PartData)_socketHash[part.socketId];
		// Removes only when the socket holds a part with the same id, so a part that was already
		// replaced does not clear its successor.
		if( test == null || test.id != part.id )
		{
			return;
		}
		
		RemoveSocket(part.socketId);
		
		UpdateCart();		
	}
	
	/// <summary>
	/// Raises the change event even when the socket was already empty.
	/// </summary>
	public void ClearSocket( string socketId )
	{
		RemoveSocket(socketId);
		UpdateCart();
	}

	public void ClearCart()
	{
		_socketHash.Clear();
		UpdateCart();
	}
	
	public PartData GetPartInSocket( string socketId )
	{
		if( _socketHash.Contains(socketId) )
		{
			return (PartData)_socketHash[socketId];
		}
		
		return null;
	}
	private void RemoveSocket( string socketId )
	{
		if( _socketHash.ContainsKey(socketId) )
		{
			_socketHash.Remove( socketId );				
		}
	}
	
	/// <summary>
	/// Sums every part's price from zero rather than adjusting the old total, then notifies any
	/// listener.
	/// </summary>
	private void UpdateCart()
	{
		_cost = 0;
		
		PartData part;
		
		foreach( DictionaryEntry entry in _socketHash )
		{
			part = (PartData)entry.Value;
			
			_cost += part.price;
		}
		if( CartChangeEvent != null )
		{
			CartChangeEvent(this, _cost);
		}
	}
}
