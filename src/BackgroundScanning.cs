using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Threading;
using ANT_Managed_Library;

/// <summary>
/// ANT+ background scanning from the menu, beside ANT_Search on "Interface". A background-scan
/// channel (always searching, extended messages on) hears every sensor in range of the chosen kind;
/// each new one gets a result button. Picking one saves its id under the key the settings read
/// (strideId, ANTPowerId, ANTFECId or HRId), writes it in the selected output field (ANT_Search's
/// ifStride for the speed sensor, ifHR for the heart-rate strap) and stops the scan. The scan also
/// stops when its panel is closed.
/// </summary>
public class BackgroundScanning : MonoBehaviour
{
	// One button per sensor found, with its label in a child Text.
	public Button[] boutons;

	readonly byte USER_ANT_CHANNEL = 0;
	readonly byte USER_NETWORK_NUM = 0;			// The network key is assigned to this network number
	readonly byte[] USER_NETWORK_KEY = {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
	readonly byte USER_RADIOFREQ = 57;			// RF Frequency + 2400 MHz

	ANT_Device device0;
	ANT_Channel channel0;

	private InputField sortie;
	private byte deviceType;
	private string cleId;
	private string nomCapteur;

	// Filled by the channel handler, shown by Update: the ANT library may answer on its own thread.
	private List<ushort> capteursTrouves = new List<ushort>();
	private bool resultatsChanges;

	public void setSelectedOutput0()
	{
		sortie = GetComponent<ANT_Search>().ifStride;
	}

	public void setSelectedOutput1()
	{
		sortie = GetComponent<ANT_Search>().ifHR;
	}

	public void setFocusFootpod()
	{
		deviceType = 124;
		cleId = "strideId";
		nomCapteur = "Footpod";
	}

	public void setFocusPower()
	{
		deviceType = 11;
		cleId = "ANTPowerId";
		nomCapteur = "Power";
	}

	public void setFocusFECTrainer()
	{
		deviceType = 17;
		cleId = "ANTFECId";
		nomCapteur = "FE-C Trainer";
	}

	public void setFocusHR()
	{
		deviceType = 0x78;
		cleId = "HRId";
		nomCapteur = "HR";
	}

	public void effaceResultats()
	{
		lock (capteursTrouves)
		{
			capteursTrouves.Clear();
			resultatsChanges = false;
		}
		foreach (Button b in boutons)
		{
			b.GetComponentInChildren<Text>(true).text = "";
		}
	}

	public void hideAllBoutons()
	{
		foreach (Button b in boutons)
		{
			b.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the scan for the kind set by the last setFocus call. A scan still running is stopped
	/// first.
	/// </summary>
	public void ouvreChannelBackgroundScanning()
	{
		fermeChannelBackgroundScanning();

		try
		{
			device0 = new ANT_Device();
			device0.deviceResponse += new ANT_Device.dDeviceResponseHandler(DeviceResponse);

			//Calls the base method to reset the module
			device0.ResetSystem();
			// Wait for the evt_system_boot event before communicating further
			Thread.Sleep(500);

			if (!device0.setNetworkKey(USER_NETWORK_NUM, USER_NETWORK_KEY, 500))
				throw new Exception("Error configuring network key");
			// Each message then carries the id of the sensor that sent it.
			if (!device0.enableRxExtendedMessages(true, 500))
				throw new Exception("Error enabling extended messages");

			channel0 = device0.getChannel(USER_ANT_CHANNEL);
			channel0.channelResponse += new dChannelResponseHandler(ChannelResponse);

			if (!channel0.assignChannelExt(ANT_ReferenceLibrary.ChannelType.BASE_Slave_Receive_0x00, USER_NETWORK_NUM, ANT_ReferenceLibrary.ChannelTypeExtended.ADV_AlwaysSearch_0x01, 500))
				throw new Exception("Error assigning channel");
			// Device number 0: any sensor of this type.
			if (!channel0.setChannelID(0, false, deviceType, 0, 500))
				throw new Exception("Error configuring Channel ID");
			if (!channel0.setChannelFreq(USER_RADIOFREQ, 500))
				throw new Exception("Error configuring Radio Frequency");
			if (!channel0.openChannel(500))
				throw new Exception("Error opening channel");
			Debug.Log("Background scanning channel opened for " + nomCapteur);
		}
		catch (Exception ex)
		{
			Debug.Log("Background scanning failed: " + ex.Message);
			fermeChannelBackgroundScanning();
		}
	}

	public void fermeChannelBackgroundScanning()
	{
		if (device0 == null)
		{
			return;
		}
		if (channel0 != null)
		{
			channel0.closeChannel(500);
			channel0 = null;
		}
		ANT_Device.shutdownDeviceInstance(ref device0);
	}

	/// <summary>
	/// A result button: its sensor becomes the one the settings use, and the scan ends.
	/// </summary>
	public void choisirCapteur(int numero)
	{
		ushort id;
		lock (capteursTrouves)
		{
			id = capteursTrouves[numero];
		}

		PlayerPrefs.SetInt(cleId, id);
		sortie.text = id.ToString();

		fermeChannelBackgroundScanning();
		GameObject.Find("Interface").GetComponent<MenuControl>().hideBackgroundScanningPanel();
	}

	void Update()
	{
		if (device0 != null && !GameObject.Find("Interface").GetComponent<MenuControl>().isShowingBacgroundScanningPanel)
		{
			fermeChannelBackgroundScanning();
		}

		ushort[] ids;
		lock (capteursTrouves)
		{
			if (!resultatsChanges)
			{
				return;
			}
			resultatsChanges = false;
			ids = capteursTrouves.ToArray();
		}

		for (int i = 0; i < boutons.Length && i < ids.Length; i++)
		{
			boutons[i].GetComponentInChildren<Text>(true).text = nomCapteur + " " + ids[i];
			boutons[i].gameObject.SetActive(true);
		}
	}

	public void OnDestroy()
	{
		fermeChannelBackgroundScanning();
	}

	public void ChannelResponse(ANT_Response response)
	{
		try
		{
			switch ((ANT_ReferenceLibrary.ANTMessageID)response.responseID)
			{
			case ANT_ReferenceLibrary.ANTMessageID.BROADCAST_DATA_0x4E:
			case ANT_ReferenceLibrary.ANTMessageID.EXT_BROADCAST_DATA_0x5D:
				if (response.isExtended())
				{
					ushort id = response.getDeviceIDfromExt().deviceNumber;
					lock (capteursTrouves)
					{
						if (!capteursTrouves.Contains(id))
						{
							capteursTrouves.Add(id);
							resultatsChanges = true;
						}
					}
				}
				break;
			case ANT_ReferenceLibrary.ANTMessageID.RESPONSE_EVENT_0x40:
				if (response.getChannelEventCode() == ANT_ReferenceLibrary.ANTEventID.EVENT_CHANNEL_CLOSED_0x07)
				{
					Debug.Log("Background scanning channel closed");
				}
				break;
			}
		}
		catch (Exception ex)
		{
			Debug.Log("Channel response processing failed with exception: " + ex.Message);
		}
	}

	public void DeviceResponse(ANT_Response response)
	{
		if ((ANT_ReferenceLibrary.ANTMessageID)response.responseID == ANT_ReferenceLibrary.ANTMessageID.STARTUP_MESG_0x6F)
		{
			Debug.Log("ANT reset complete");
		}
	}
}
