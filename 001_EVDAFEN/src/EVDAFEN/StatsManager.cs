/*
 * Keeps named game statistics in memory and writes them through qualeVex.Storage.statistics. The
 * lazily created singleton loads stored entries on construction and saves them when the game
 * pauses or quits. Set folds each new value into a best and a last value according to the
 * statistic's SORT, and flags a record when best changes. Only best, type and sort are persisted,
 * so last always restarts at zero after a reload.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN
{
public class StatsManager
{
	public enum TYPE
	{
		TIME,
		FLOAT,
		INT
	}
	
	public enum SORT
	{
		ACCUMULATE,
		MAX,
		MIN
	}
	
	/// <summary>
	/// One tracked value: best is the value across sessions, last is the value for the current run,
	/// and isRecord marks that best changed since the flag was last read.
	/// </summary>
	private class Statistic
	{
		public TYPE type;
		public SORT sort;
		public float best;
		public float last;
		public bool isRecord;
		
		public string BestToString() { return ToString(best); }
		public string LastToString() { return ToString(last); }
		
		private string ToString(float value)
		{
			switch( type )
			{
				case TYPE.TIME:
					// Whole minutes and leftover seconds, each zero-padded to two digits: 125.7
					// gives min 2 and sec 5, shown as "02:05". Minutes are not capped, so 3725
					// gives "62:05".
					int min = Mathf.FloorToInt(value / 60f);
					int sec = Mathf.FloorToInt(value - min * 60);
					
					string cMin = min < 10 ? "0" + min.ToString() : min.ToString();				
					string cSec = sec < 10 ? "0" + sec.ToString() : sec.ToString();
					string text = cMin + ":" + cSec;
					
					return text;
			
				case TYPE.FLOAT:
					return "" + value;
					
				case TYPE.INT:
					return "" + Mathf.RoundToInt(value);
			}
			return "";
		}
		
		public void Reset()
		{
			this.best		= 0;
			this.last		= 0;
			this.isRecord	= false;
		}
	}
	

	private static			StatsManager				_instance;	// singleton instance
	
	// references
	private Dictionary<string, Statistic>	_statistics;

	private StatsManager()
	{
		this._statistics = new Dictionary<string, Statistic>();

		this.Load();

		qualeVex.ApplicationPausedOrResumed 	+= OnApplicationPaused;
		qualeVex.ApplicationQuit				+= this.OnApplicationQuit;
	}
	
	/// <summary>
	/// Singleton instance accessor
	/// </summary>
	public static StatsManager Instance
	{
		get
		{
			// create the singleton if none
			if(_instance == null)
				_instance = new StatsManager();
			
			// return the instance
			return _instance;
		}
	}
	
	/// <summary>
	/// Source: qualeVex
	/// Called when the game is paused or resumed.
	/// </summary>
	private void OnApplicationPaused(bool pause)
	{
		// Saving happens only on pause, not on resume.
		if (pause == true) Save();
	}

	/// <summary>
	/// Source: qualeVex
	/// Called when the game is quit.
	/// </summary>
	private void OnApplicationQuit()
	{			
		this.Save();
	}
	
	public void	Load()
	{
		foreach( var pair in qualeVex.Storage.statistics.GetAll() )
		{
			// Each stored entry has the form best%type%sort, matching what Save writes, with the
			// enums stored as their integer values.
			string[] split = pair.Value.Split( '%' );
			
			float bestVal = float.Parse( split[ 0 ] );
			TYPE type = (TYPE) int.Parse( split[ 1 ] );
			SORT sort = (SORT) int.Parse( split[ 2 ] );
			// Add skips ids already in memory, so a repeated Load never overwrites current values.
			this.Add( pair.Key, type, sort, bestVal );
		}
	}
	
	public void	Save()
	{
		foreach( var pair in this._statistics )
		{
			string str = string.Empty;
			str += pair.Value.best;
			str += "%";
			str += (int) pair.Value.type;
			str += "%";
			str += (int) pair.Value.sort;
			qualeVex.Storage.statistics.Set( pair.Key, str, true );
		}
		
		qualeVex.Storage.statistics.Save();
	}

	private void Add(string id, TYPE type, SORT sort, float val)
	{
		// An existing entry keeps its type, sort and values.
		if( this._statistics.ContainsKey( id ) )
		{
			return;
		}
		
		Statistic stat = new Statistic();
		stat.type 	= type;
		stat.sort	= sort;
		stat.best		= val;
		this._statistics[ id ] = stat;
	}

	public void Set(string id, float value, TYPE pType, SORT pSort)
	{
		// The statistic is created with zero values on first use, and Get therefore always finds
		// it. For an existing id, pType and pSort are ignored.
		Add( id, pType, pSort, 0 );
		
		Statistic stat = Get( id );
		
		float prevBest = stat.best;
		switch( stat.sort )
		{
			case SORT.ACCUMULATE:
				// Only positive values are added. With best 10, a value of 5 gives 15, while a
				// value of -3 leaves 10.
				this._statistics[ id ].best = Mathf.Max(_statistics[id].best, _statistics[id].best + value);
				this._statistics[ id ].last = Mathf.Max(_statistics[id].last, _statistics[id].last + value);
				break;
				
			case SORT.MAX:
				this._statistics[ id ].best = Mathf.Max( this._statistics[ id ].best, value );
				this._statistics[ id ].last = Mathf.Max( this._statistics[ id ].last, value );
				break;
				
			case SORT.MIN:
				// A best or last of 0 is unset (new or reset): the first value is taken as it is
				this._statistics[ id ].best = stat.best == 0 ? value : Mathf.Min( this._statistics[ id ].best, value );
				this._statistics[ id ].last = stat.last == 0 ? value : Mathf.Min( this._statistics[ id ].last, value );
				break;
		}
		
		// stat refers to the same object as the dictionary entry, so stat.best already holds the
		// updated value.
		if( prevBest != stat.best )
		{
			this._statistics[ id ].isRecord = true;
		}
	}
	
	public bool	Has(string id)
	{
		return this._statistics.ContainsKey( id );
	}

	private Statistic	Get(string id)
	{
		if( this._statistics.ContainsKey( id ) )
		{
			return this._statistics[ id ];
		}
		
		uDebug.Log( uDebug.Level.WARNING, "Could not find statistic with id: " + id );
		return null;
	}

	public List<string>	GetAll()
	{
		return new List<string>( this._statistics.Keys );
	}

	public void	ResetAll()
	{
		foreach( var pair in this._statistics )
		{
			pair.Value.Reset();
		}
		
		// Stored entries are deleted, but the zeroed statistics stay in memory, so the next Save
		// writes them back with best 0.
		qualeVex.Storage.statistics.Delete();
	}

	public void	ResetLast()
	{
		foreach( var pair in this._statistics )
		{
			pair.Value.last	= 0;
			pair.Value.isRecord = false;
		}
	}

	public string	GetBest(string id)
	{
		Statistic stat = this.Get( id );
		
		if( stat == null ) return "0";
		
		return stat.BestToString();
	}

	public string	GetLast(string id)
	{
		Statistic stat = this.Get( id );
		
		if( stat == null ) return "0";
		
		return stat.LastToString();
	}
	
	public bool IsRecord( string id )
	{
		Statistic stat = this.Get( id );
		
		if( stat == null )
		{
			return false;
		}
		
		bool isRecord = stat.isRecord;
		// Reading the flag also clears it, so each record is reported once.
		stat.isRecord = false;
		
		return isRecord;	
	}
}
}
