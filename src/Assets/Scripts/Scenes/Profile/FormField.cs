/*
 * Profile form field that switches between a read-only view and an editor. SetValue stores
 * currentValue and pushes it to both. UpdateState then shows the editor while isEditing, otherwise
 * the value text, or the placeholder when the value is blank. FormFieldGender swaps the text
 * editor for three toggles, mapping "0" and "1" to female and male.
 */
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Forms;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Profile
{
	public class FormField : MonoBehaviour, IAppliable
	{
		#region Inspector Fields

		public Text label;
		public Text noValue;
		public Text value;
		public GameObject edit;
		#endregion

		#region Internal Fields

		public bool isEditing;
		public string currentValue = string.Empty;
		#endregion

		#region Utilities
		public virtual void SetValue(string value)
		{
			currentValue = value;
			SetViewValue(value);
			SetEditValue(value);
			UpdateState();
		}
		protected virtual void SetViewValue(string value)
		{
			this.value.text = value;
		}
		protected virtual void SetEditValue(string value)
		{
			var input = edit.GetComponent<InputField>();
			if (input != null)
			{
				input.text = value;
			}
		}
		/// <summary>
		/// Reads the editor without changing currentValue; a caller keeps the edit only by passing
		/// it to SetValue.
		/// </summary>
		public virtual string GetEditValue()
		{
			var input = edit.GetComponent<InputField>();
			if (input != null)
			{
				return input.text;
			}
			return string.Empty;
		}
		public void StartEdit()
		{
			isEditing = true;
			UpdateState();
		}
		public void EndEdit()
		{
			isEditing = false;
			UpdateState();
		}
		private void UpdateState()
		{
			if (isEditing)
			{
				noValue.Hide();
				value.Hide();
				edit.Show();
			}
			else
			{
				edit.Hide();
				// Whitespace-only counts as blank, so "  " shows the noValue placeholder.
				if (currentValue.IsNullOrWhitespace())
				{
					noValue.Show();
					value.Hide();
				}
				else
				{
					noValue.Hide();
					value.Show();
				}
			}
		}
		/// <summary>
		/// Reapplies the stored value, overwriting any unsaved editor text.
		/// </summary>
		public void Apply()
		{
			SetValue(currentValue);
		}
		#endregion
	}
	public class FormFieldGender : FormField
	{
		#region Inspector Fields

		public Toggle chkMale;
		public Toggle chkFemale;
		public Toggle chkUnknown;
		#endregion

		#region Constants

		public const string FEMALE = "0";
		public const string MALE = "1";
		#endregion

		#region Utilities
		protected override void SetViewValue(string value)
		{
			switch (value)
			{
			case FEMALE:
				this.value.text = "Nữ";
				break;
			case MALE:
				this.value.text = "Nam";
				break;
			default:
				this.value.text = "Không rõ";
				break;
			}
		}
		protected override void SetEditValue(string value)
		{
			chkFemale.isOn = false;
			chkMale.isOn = false;
			chkUnknown.isOn = false;
			switch (value)
			{
			case FEMALE:
				chkFemale.isOn = true;
				break;
			case MALE:
				chkMale.isOn = true;
				break;
			default:
				chkUnknown.isOn = true;
				break;
			}
		}
		/// <summary>
		/// Unknown yields an empty string, which SetEditValue maps back to chkUnknown through its
		/// default case.
		/// </summary>
		public override string GetEditValue()
		{
			if (chkFemale.isOn) return FEMALE;
			if (chkMale.isOn) return MALE;
			return string.Empty;
		}
		#endregion
	}
}
