/*
 * Runs the payment dialog's three top-up channels: prepaid scratch cards, SMS and in-app purchase.
 * On opening it wires the buttons and toggles and starts the IAP controller when settings allow.
 * It then asks the server for content-provider info for the device carrier, and the reply fills
 * contentProviders, the SMS price list, the default card provider, the SMS warning and the bonus
 * badge before the dialog is shown. A card goes from NapTheCao, which validates it and warns of
 * outages, to SendTheoCao, which makes the server call. SelectTheCaoProvider keeps the
 * exchange-rate list and card input panel in step with the selected provider toggle.
 */
using System;
using System.Linq;
using Assets.Scripts.API.ClientForms;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Common.Validation;
using Assets.Scripts.Forms;
using Assets.Scripts.Localization;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Scenes.Shared.Dialogs;
using Assets.Scripts.Scenes.Shared.Lists;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Payment
{
	public class PaymentController : uiDialog
	{
		#region Inspector Fields

		/// <summary>
		/// Bonus badge; it is shown only when the server reports a positive BonusPercent, and
		/// clicking it opens an alert explaining the promotion.
		/// </summary>
		public Button btnBonus;
		public Text lblBonus;

		/// <summary>
		/// Widget groups for each payment channel, assigned in the inspector; see the inner types
		/// PrepaidCard, SMS and IAP.
		/// </summary>
		public PrepaidCard Card;
		public SMS Sms;
		public IAP Iap;
		#endregion

		#region Internal Fields

		/// <summary>
		/// Server reply from GetContentProviderInfo: which card and SMS carriers are down, the SMS
		/// packages and the bonus percent. It stays null until that reply arrives, yet the card
		/// handlers, the bonus and SMS warning dialogs and SelectTheCaoProvider all read it.
		/// </summary>
		private ContentProviderInfo contentProviders;

		#endregion

		#region Properties
		#endregion

		#region Getters

		#endregion

		#region Event Handlers
		/// <summary>
		/// Click handler of the prepaid button. It validates the card fields, builds the request
		/// and sends it, asking for confirmation first when the chosen carrier's card system is
		/// flagged as down.
		/// </summary>
		private void NapTheCao()
		{
			// verify input
			if (!Card.Validate())
			{
				// Card.Error holds the field that failed and its message, so the callout points at
				// the empty input, e.g. the serial box when only the card number was typed.
				var e = Card.Error;
				UI.Callout(new CalloutOptions
				           {
				           	Target = e.Target,
				           	Message = e.Message,
				           	Alignment = CalloutAlignments.BottomRight,
				           	FontSize = 24
				           });
				return;
			}

			// card info
			var form = new ScratchCardForm
			           {
			           	CardNo = Card.txtCardNo.text,
			           	Serial = Card.txtCardSerial.text,
			           	TelcoType = GetActiveProvider()
			           };

			// check card provider
			if (!contentProviders.IsTheCaoUnavailable(form.TelcoType))
			{
				// Carrier is working, so the card is sent straight away with no prompt.
				SendTheoCao(form);
				return;
			}

			// Carrier is flagged as down, so a warning names it via Res.Text. The request is sent
			// only if the user picks the continue button; declining leaves the typed fields as
			// they are.
			CommonDialogs.Confirm(new ConfirmOptions
			                      {
			                      	Content = string.Format("<size=28>Hệ thống nạp thẻ của <color=#abcdef>{0}</color> đang bị lỗi.</size>\n\nĐể tránh sai sót có thể xẩy ra, chúng tôi khuyến cáo bạn nên sử dụng thẻ cào của những nhà mạng khác, hoặc thực hiện việc nạp thẻ sau khi lỗi đã được khắc phục.\n\nThông báo này sẽ tự động biến mất ngay khi việc thanh toán thẻ trở lại bình thường.", Res.Text(form.TelcoType)),
			                      	LabelYes = "Tiếp tục",
			                      	LabelNo = "Thôi"
			                      },
			                      () => SendTheoCao(form));
		}
		/// <summary>
		/// Submits the card to the server behind a loading overlay. The four callbacks are success,
		/// which receives the coin amount, and three failures. Each one ends the overlay started
		/// here, so any new outcome callback must call UI.FinishLoading too.
		/// </summary>
		private void SendTheoCao(ScratchCardForm cardForm)
		{
			UI.StartLoading();
			Globals.Net.Out.InputScratchCard(cardForm, (coin) =>
			                                {
			                                	// The fields are cleared only on success; the
			                                	// failure callbacks leave them filled for
			                                	// correction.
			                                	Card.txtCardNo.text = string.Empty;
			                                	Card.txtCardSerial.text = string.Empty;

			                                	// Add coin to user
			                                	Globals.App.User.Coins += coin;

			                                	UI.FinishLoading();

			                                	// Show alert
			                                	CommonDialogs.Alert(string.Format("Nạp thẻ thành công.\r\nBạn đã được cộng thêm {0} lượng.", Globals.Formats.Number(coin)), "Thông báo");
			                                },
			                                () =>
			                                {
			                                	UI.FinishLoading();
			                                	// First failure callback: reported as a wrong card
			                                	// number or serial.
			                                	CommonDialogs.Alert("Nạp tiền lỗi. Vui lòng kiểm tra lại số thẻ và số seri đã nhập.", "Thông báo");
			                                },
			                                () =>
			                                {
			                                	UI.FinishLoading();
			                                	// Second failure callback: the card is reported as
			                                	// locked.
			                                	CommonDialogs.Alert("Thẻ nạp đã bị khóa. Vui lòng kiểm tra lại.", "Thông báo");
			                                },
			                                () =>
			                                {
			                                	UI.FinishLoading();
			                                	// Third failure callback: the card system is busy,
			                                	// and the user is asked to retry in a few minutes.
			                                	CommonDialogs.Alert("Hệ thống nạp thẻ đang bận. Vui lòng thử lại sau ít phút.", "Thông báo");
			                                });
		}
		#endregion

		#region Utilities

		#endregion

		#region Life
		/// <summary>
		/// Wires all handlers, then requests provider info. The dialog becomes visible only in the
		/// reply callback, through ShowInView, after every panel has been filled.
		/// </summary>
		protected override void OnOpening()
		{
			// run bonus dialog
			this.OnClick(btnBonus, () =>
			                                 {
			                                 	// The bonus alert reads
			                                 	// contentProviders.BonusPercent at click time; the
			                                 	// button is only shown once that data has arrived.
			                                 	CommonDialogs.Alert(new AlertOptions
			                                 	                    {
			                                 	                    	Content = string.Format("<size=32>Khuyến mại <color=#abcdef>{0}</color> cho mọi hình thức nạp tiền.</size>\r\n\r\n<size=28>Chương trình khuyến mại chỉ có hiệu lực trong những ngày/giờ nhất định. Chi tiết xin vui lòng xem trong mục \"Thông báo\".</size>", string.Format("+{0}%", Globals.Formats.Number(contentProviders.BonusPercent))),
			                                 	                    	Alignment = TextAnchor.MiddleLeft
			                                 	                    });
			                                 });

			// unavailable SMS dialog
			this.OnClick(Sms.unavailable, () =>
			                      {
			                      	// Names every carrier in UnavailableSMSTelcos via Res.Text,
			                      	// joined with commas, e.g. two entries give "A, B".
			                      	CommonDialogs.Alert(new AlertOptions
			                      	                    {
			                      	                    	Content = string.Format("<size=32>Hệ thống nạp tiền qua SMS của nhà mạng <color=#abcdef>{0}</color> đang bị lỗi.</size>\r\n\r\n<size=28>Để tránh sai sót có thể xẩy ra, chúng tôi khuyến cáo bạn nên gửi SMS bằng thuê bao của các nhà mạng khác đang hoạt động bình thường, hoặc thực hiện việc nạp tiền sau khi lỗi đã được khắc phục.\r\n\r\nThông báo này sẽ tự động biến mất ngay khi việc thanh toán trở lại bình thường.</size>",
			                      	                    	                    string.Join(", ", contentProviders.UnavailableSMSTelcos.Select(m => Res.Text(m)).ToArray())),
			                      	                    	Alignment = TextAnchor.MiddleLeft
			                      	                    });
			                      });

			// SMS option dialog
			this.OnClick(Sms.btnMore, () =>
			                    {
			                    	// Fixed callout, anchored bottom-left of Sms.target, listing
			                    	// the three supported SMS carriers and their per-subscriber
			                    	// daily limits.
			                    	UI.Callout(new CalloutOptions
			                    	           {
			                    	           	Target = Sms.target,
			                    	           	MaxWidth = 450,
			                    	           	Alignment = CalloutAlignments.BottomLeft,
			                    	           	Message = "Chỉ hỗ trợ nạp qua các nhà mạng:\r\n- Viettel: tối đa 150k/thuê bao/ngày\r\n- Vinaphone: tối đa 100k/thuê bao/ngày\r\n- Mobifone: tối đa 300k/thuê bao/ngày\r\nNạp từ 2 thuê bao khác nhau được tính riêng rẽ.",
			                    	           	FontSize = 22,
			                    	           	Duration = -1
			                    	           });
			                    });

			// prepaid card
			this.OnClick(Card.btnPrepaid, NapTheCao);
			// All three provider toggles share one handler, which receives the new isOn value and
			// acts only when a toggle turns on.
			this.OnValueChanged(Card.VTE, SelectTheCaoProvider);
			this.OnValueChanged(Card.VMS, SelectTheCaoProvider);
			this.OnValueChanged(Card.VNP, SelectTheCaoProvider);

			// iap
			if (Globals.Settings.EnableIAP)
			{
				// Ready is subscribed before Init, so the handler is in place whenever the
				// controller raises it. On ready the product list is bound, and selecting a
				// product starts a purchase, passing the item's ImageId as the product id.
				Iap.controller.Ready += () =>
				                        {
				                        	Iap.lstIAP.Bind(IAPData.GetAllItems());
				                        	Iap.lstIAP.ItemSelected += item =>
				                        	                           {
				                        	                           	UI.StartLoading();
				                        	                           	Iap.controller.BuyProductID(item.Data.ImageId);
				                        	                           };
				                        };
				Iap.controller.Init();
				Iap.lblNotice.text = "Mua và thanh toán thông qua thẻ tín dụng Visa/Master.";
				Iap.lblNotice.fontSize = 22;
				// Colour channels are given as 0-255 values divided by 255f, since Unity's Color
				// takes floats from 0 to 1.
				Iap.lblNotice.color = new Color(202 / 255f, 171 / 255f, 151 / 255f);
			}
			else
			{
				// Without IAP the controller is never initialised; only the notice changes, in a
				// larger font and a different colour.
				Iap.lblNotice.text = "Tính năng thanh toán IAP không được hỗ trợ trên dòng điện thoại này.";
				Iap.lblNotice.fontSize = 24;
				Iap.lblNotice.color = new Color(249 / 255f, 127 / 255f, 127 / 255f);
			}

			// get available payment
			UI.StartLoading();
			// Asks for provider info for the device's carrier; everything in this callback depends
			// on the reply.
			Globals.Net.Out.GetContentProviderInfo(Globals.Device.Carrier, data =>
			                                       {
			                                       	// save
			                                       	contentProviders = data;
			                                       	Sms.lblInformation.text = data.SMSContent;
			                                       	// Two fixed SMS packages, small then big, each with
			                                       	// its coin amount, price and service number.
			                                       	Sms.lstSMSPay.Bind(new[]
			                                       	                   {
			                                       	                   	new SmsPayData
			                                       	                   	{
			                                       	                   		Coins = data.SmallAmount,
			                                       	                   		Price = data.SmallPrice,
			                                       	                   		TelNo = data.SmallMoneyServiceId
			                                       	                   	},
			                                       	                   	new SmsPayData
			                                       	                   	{
			                                       	                   	    Coins = data.BigAmount,
			                                       	                   	    Price = data.BigPrice,
			                                       	                   	    TelNo = data.BigMoneyServiceId
			                                       	                   	}
			                                       	                   });
			                                       	// Choosing a package sends an SMS to its service
			                                       	// number with the shared SMSContent body.
			                                       	Sms.lstSMSPay.ItemSelected += item =>
			                                       	                              {
			                                       	                              	Utilities.SendSMS(item.Data.TelNo, data.SMSContent);
			                                       	                              };

			                                       	// show first tab
			                                       	GetComponent<TabBase>().InitTab(0);

			                                       	// Default card provider: the first of VietTel,
			                                       	// Mobifone and VinaPhone whose card system is up. If
			                                       	// all three are down, VTE is chosen anyway, so its
			                                       	// outage panel shows.
			                                       	if (!contentProviders.IsTheCaoUnavailable(TelecomProviders.VietTel))
			                                       	{
			                                       		Card.VTE.isOn = true;
			                                       	}
			                                       	else if (!contentProviders.IsTheCaoUnavailable(TelecomProviders.Mobifone))
			                                       	{
			                                       		Card.VMS.isOn = true;
			                                       	}
			                                       	else if (!contentProviders.IsTheCaoUnavailable(TelecomProviders.VinaPhone))
			                                       	{
			                                       		Card.VNP.isOn = true;
			                                       	}
			                                       	else
			                                       	{
			                                       		Card.VTE.isOn = true;
			                                       	}
			                                       	// Called directly because assigning isOn raises no
			                                       	// change event when the toggle was already on, which
			                                       	// would leave the rate list and panels unset.
			                                       	SelectTheCaoProvider();

			                                       	// adjust sms options
			                                       	var isUnavailable = contentProviders.UnavailableSMSTelcos != null && contentProviders.UnavailableSMSTelcos.Length > 0;
			                                       	// With one or more SMS carriers down, the options
			                                       	// block moves to y -90 and the warning button
			                                       	// appears. Otherwise it sits at -30 with the warning
			                                       	// hidden.
			                                       	if (isUnavailable)
			                                       	{
			                                       		Sms.options.AnchorPosY(-90);
			                                       		Sms.unavailable.Show();
			                                       		Sms.lblUnavailable.text = string.Format("Chú ý: hệ thống SMS của <color=#FFE54CFF>{0}</color> đang bị lỗi. Ấn vào để xem chi tiết...",
			                                       		                                        string.Join(", ", contentProviders.UnavailableSMSTelcos.Select(m => Res.Text(m)).ToArray()));
			                                       	}
			                                       	else
			                                       	{
			                                       		Sms.options.AnchorPosY(-30);
			                                       		Sms.unavailable.Hide();
			                                       	}

			                                       	// Save
			                                       	Globals.App.User.UpdateBonusPercent(contentProviders.BonusPercent);

			                                       	// Update bonus button
			                                       	var hasBonus = contentProviders.BonusPercent > 0;
			                                       	// For example, a BonusPercent of 0 hides the badge,
			                                       	// while a positive value shows "+", the formatted
			                                       	// number and "%".
			                                       	if (hasBonus)
			                                       	{
			                                       		btnBonus.Show();
			                                       		lblBonus.text = string.Format("+{0}%", Globals.Formats.Number(contentProviders.BonusPercent));
			                                       	}
			                                       	else
			                                       	{
			                                       		btnBonus.Hide();
			                                       	}

			                                       	// Show dialog
			                                       	UI.FinishLoading();
			                                       	// The dialog is shown only now, after loading ends,
			                                       	// so its panels are already filled.
			                                       	ShowInView();
			                                       });

			// The base opening runs after the handlers are wired and the request has been issued.
			base.OnOpening();
		}
		#endregion

		#region Utilities

		/// <summary>
		/// Maps the toggles to a carrier: VTE to VietTel, VMS to Mobifone, and anything else,
		/// including no toggle on, to VinaPhone.
		/// </summary>
		private TelecomProviders GetActiveProvider()
		{
			if (Card.VTE.isOn) return TelecomProviders.VietTel;
			if (Card.VMS.isOn) return TelecomProviders.Mobifone;
			return TelecomProviders.VinaPhone;
		}

		/// <summary>
		/// Refreshes the card panel for the selected carrier. It binds that carrier's exchange-rate
		/// table, then shows either the input form or the outage notice. The default of true lets
		/// it be called without a toggle event.
		/// </summary>
		private void SelectTheCaoProvider(bool value = true)
		{
			// A toggle turning off reports false; returning then means the refresh runs only for
			// the toggle being turned on.
			if (value == false)
				return;

			// bind exchange rate
			var provider = GetActiveProvider();
			Card.lstExchangeRate.Bind(ExchangeRateData.RateData(provider));

			// update display
			var isUnavailable = contentProviders.IsTheCaoUnavailable(provider);
			// For a carrier that is down, the number and serial inputs are hidden and replaced by
			// a warning naming it.
			if (isUnavailable)
			{
				Card.input.Hide();
				Card.unavailable.Show();
				Card.lblUnavailable.text = string.Format("<size=28>Hệ thống nạp thẻ của <color=#abcdef>{0}</color> đang bị lỗi.</size>\n\nĐể tránh sai sót có thể xẩy ra, chúng tôi khuyến cáo bạn nên sử dụng thẻ cào của những nhà mạng khác, hoặc thực hiện việc nạp thẻ sau khi lỗi đã được khắc phục.\n\nThông báo này sẽ tự động biến mất ngay khi việc thanh toán thẻ trở lại bình thường.", Res.Text(provider));
			}
			else
			{
				Card.input.Show();
				Card.unavailable.Hide();
			}
		}
		#endregion

		#region Inner Types
		/// <summary>
		/// Card widgets plus validation: ValidateData requires both the card number and the serial
		/// to be non-empty, and NapTheCao reads the outcome through Validate and Error.
		/// </summary>
		[Serializable]
		public class PrepaidCard : ValidateObject
		{
			public CardExchangeRateList lstExchangeRate;
			public Toggle VTE;
			public Toggle VMS;
			public Toggle VNP;
			public Button btnPrepaid;
			public InputField txtCardNo;
			public InputField txtCardSerial;
			public GameObject input;
			public GameObject unavailable;
			public Text lblUnavailable;

			#region Utilities

			protected override void ValidateData()
			{
				NotEmpty(txtCardNo, "Vui lòng nhập số thẻ.");
				NotEmpty(txtCardSerial, "Vui lòng nhập số seri.");
			}
			#endregion
		}
		/// <summary>
		/// SMS widgets: info text, package list, help button with its callout anchor, outage
		/// warning button and label, and the options block that gets repositioned.
		/// </summary>
		[Serializable]
		public class SMS
		{
			public Text lblInformation;
			public SmsPayList lstSMSPay;
			public Button btnMore;
			public RectTransform target;
			public Button unavailable;
			public Text lblUnavailable;
			public RectTransform options;
		}
		/// <summary>
		/// IAP widgets: product list, purchase controller and notice label.
		/// </summary>
		[Serializable]
		public class IAP
		{
			public IAPList lstIAP;
			public IAPController controller;

			public Text lblNotice;
		}
		#endregion
	}
}
