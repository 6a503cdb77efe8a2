/*
 * Holds one achievement's id, name, scaling flag and parent id, filled either from a JSON object
 * or from explicit values; internal getters expose them read-only.
 */
using Quaravel.JSON;

namespace Quaravel
{
	public class AchievementInfo
	{
		private int _id;
		private string _name;
		private bool _isFlexi;
		private int _parentID;

		internal AchievementInfo() {}

		internal AchievementInfo(JValue pAchievementData)
		{
			// When IntValue or BoolValue yields null, the id and parent become -1 and the flag
			// becomes false.
			_id = pAchievementData["id"].IntValue ?? -1;
			_name = pAchievementData["name"].StringValue;
			_isFlexi = pAchievementData["scaling"].BoolValue ?? false;
			_parentID = pAchievementData["parent"].IntValue ?? -1;
		}

		public AchievementInfo(int pID, string pName, bool pIsFlexi, int pParentID)
		{
			_id = pID;
			_name = pName;
			_isFlexi = pIsFlexi;
			_parentID = pParentID;
		}

		internal int ID {get {return _id;}}

		internal string Name {get {return _name;}}

		internal bool IsFlexi {get {return _isFlexi;}}
		internal int ParentID {get {return _parentID;}}

		public override string ToString()
		{
			return string.Format("[AchievementInfo: ID={0} Name={1} IsFlexi={2} ParentID={3}]", this._id, this._name, this._isFlexi, this._parentID);
		}
	}
}
