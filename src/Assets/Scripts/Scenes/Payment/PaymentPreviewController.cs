/*
 * A dialog that offers only in-app purchases. Open shows a loading overlay and initialises the IAP
 * controller. The Ready handler, set up in OnAwake, binds the product list, hooks purchases, then
 * reveals the dialog and ends the loading.
 */
using System;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Common.Validation;
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Dialogs;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Scenes.Shared.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Payment
{
	public class PaymentPreviewController : uiDialog
	{
		#region Inspector Fields
		public IAP Iap;
		#endregion

		#region Life
		/// <summary>
		/// The Ready handler is attached once per instance here rather than on each Open.
		/// </summary>
		protected override void OnAwake()
		{
			// iap
			Iap.controller.Ready += () =>
			                        {
			                        	Iap.lstIAP.Bind(IAPData.GetAllItems());
			                        	Iap.lstIAP.ItemSelected += item =>
			                        	                           {
			                        	                           	UI.StartLoading();
			                        	                           	Iap.controller.BuyProductID(item.Data.ImageId);
			                        	                           };
			                        	ShowInView();
			                        	UI.FinishLoading();
			                        };
		}
		#endregion
		/// <summary>
		/// Each open starts loading and calls Init; the dialog stays out of view until Ready fires.
		/// </summary>
		public override void Open()
		{
			base.Open();
			UI.StartLoading();
			Iap.controller.Init();
		}
		[Serializable]
		public class IAP
		{
			public IAPList lstIAP;
			public IAPController controller;
		}
	}
}
