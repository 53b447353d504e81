// Stand-in for the ALVOFEN LiteFSM plug-in: named states with enter, update and exit.
using System;
using System.Collections.Generic;

namespace ALVOFEN {
	public class LiteFSMState {
		public LiteFSM Performer;
		public float TickTime;
		internal Action<LiteFSMState> enter, update, exit;
	}

	public class LiteFSM {
		readonly Dictionary<string, LiteFSMState> mStates = new Dictionary<string, LiteFSMState>();
		LiteFSMState mCurrent;

		// The switch happens at the next Update.
		public string NextState { get; set; }

		public void Add(string name, Action<LiteFSMState> enter, Action<LiteFSMState> update = null, Action<LiteFSMState> exit = null) =>
			mStates[name] = new LiteFSMState { Performer = this, enter = enter, update = update, exit = exit };

		public void Update(float dt) {
			if (NextState != null) {
				LiteFSMState next = mStates[NextState];
				NextState = null;
				mCurrent?.exit?.Invoke(mCurrent);
				mCurrent = next;
				next.TickTime = 0;
				next.enter?.Invoke(next);
			}
			if (mCurrent == null) return;
			mCurrent.TickTime += dt;
			mCurrent.update?.Invoke(mCurrent);
		}
	}
}
