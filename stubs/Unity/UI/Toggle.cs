// Stand-in for Unity's UnityEngine.UI.Toggle and ToggleGroup: isOn is kept and a change of it invokes
// onValueChanged; a toggle of a group that turns on turns the group's other toggles off, and the group's
// last toggle on stays on unless the group allows switching off.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		ToggleGroup m_Group;
		bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				var oldGroup = m_Group;
				if (m_Group != null)
					m_Group.UnregisterToggle(this);
				m_Group = value;
				if (value != null)
					value.RegisterToggle(this);
				if (value != null && value != oldGroup && m_IsOn)
					value.NotifyToggleOn(this);
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				if (m_Group != null)
				{
					if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
					{
						m_IsOn = true;
						m_Group.NotifyToggleOn(this);
					}
				}
				onValueChanged.Invoke(m_IsOn);
			}
		}

		// As in Unity, a toggle counts in its group while it is active.
		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null)
				m_Group.RegisterToggle(this);
		}

		protected override void OnDisable()
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			base.OnDisable();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		// Destroyed toggles (== null, as in Unity) no longer count.
		IEnumerable<Toggle> Toggles()
		{
			m_Toggles.RemoveAll(t => t == null);
			return m_Toggles.ToArray();
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (var other in Toggles())
				if (other != toggle)
					other.isOn = false;
		}

		internal bool AnyTogglesOn()
		{
			return Toggles().Any(t => t.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return Toggles().Where(t => t.isOn);
		}
	}
}
