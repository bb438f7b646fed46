using System.Linq;
using UnityEngine;

namespace GameConst
{
	/// <summary>
	/// Short codes keep the keys small, and every value must stay distinct from the others.
	/// </summary>
	static class LevelEventKeys
	{
		public const string JUMP_PREP_ERROR = "JPE";			// Error in frames between target jump time
		public const string INPUT_EVENT = "IE";               //GameplayAction
		public const string SPEED_MODEL_CURRENT_SPEED = "SMCS";	// Current speed upon event
		public const string CURRENT_SPLINE_PERCENTAGE = "CSP"; //Percentage Traveled in level
		public const string START_EVENT_TIME = "SET";				// Time when input started for event (launch, jumpOff)
		public const string CHECKPOINT_TIME = "CKT";           // Hashmap for levelEvents taken
		public const string CHECKPOINT_SPLINE_PERCENTAGE = "CKSP";
		/// <summary>
		/// "CS" is the checkpoint speed, not a prefix of "CSP", which is the spline percentage.
		/// </summary>
		public const string CHECKPOINT_SPEED = "CS";
		public const string CURRENT_TIME = "CT";               // time from beginning of level
		public const string ON_TAP_FOR_ACTION = "OTFA";
		public const string TOTAL_ALLKEYS_STATS = "TAKS";
		
	}
	
}
