/*
 * Collects good-news items from the helicopter attack-finished, disinfect-finished and
 * fully-refueled signals and shows how many are still unexpired. Handlers only add to m_pending.
 * Update moves pending items into m_news, queues a ticker line for the first of them, and drops
 * expired items. A click takes an item, spins the globe to it, selects its helicopter and location
 * where set, and shows its text at once.
 */
using System.Collections.Generic;
using NewsWidgetCommon;
using UnityEngine;

public class GoodNewsQuickLinkWidget : MonoBehaviour
{
	private UILabel m_numMessagesLabel;
	
	/// <summary>
	/// Filled by the slot handlers and emptied in the next Update.
	/// </summary>
	private List<News> m_pending = new List<News>();
	private List<News> m_news = new List<News>();
	
	public Transform m_root;
	private SRUIGrid m_grid;

	private void Awake() 
	{
		if (m_root == null)
		{
			m_root = transform;
		}
		m_numMessagesLabel = m_root.GetChildComponent<UILabel>("MessageCounterLabel", true);
		m_grid = GetComponentInChildren<SRUIGrid>();
	}

	private void OnEnable()
	{
		// Only m_news is cleared; anything left in m_pending still appears on the next Update.
		m_news.Clear();
		UpdateUi();
		SigslotController.RegisterSlot( this, "OnHelicopterAttackFinished");
		SigslotController.RegisterSlot( this, "OnHelicopterDisinfectFinished");
		SigslotController.RegisterSlot( this, "OnHelicopterFullyRefueled" );
	}

	private void OnDisable()
	{
		SigslotController.UnRegisterSlot( this, "OnHelicopterAttackFinished" );		
		SigslotController.UnRegisterSlot( this, "OnHelicopterDisinfectFinished" );		
		SigslotController.UnRegisterSlot( this, "OnHelicopterFullyRefueled" );		
	}

	private void OnHelicopterAttackFinished(HelicopterData helicopter)
	{
		News news = new News( News.Type.RedChopperFinished);
		int locationId = helicopter.GetLocationID();
		news.m_location = GlobeDataController.Instance().GetLocationData(locationId);
		news.m_helicopter = helicopter;
		news.m_coords = news.m_location.GetCoords();
		news.m_text = Localization.Get("TEXT_AttackChopperXFinishedAtY", news.m_helicopter.GetSquadName(), news.m_location.GetLocationName()) ;
		m_pending.Add(news);
	}

	private void OnHelicopterDisinfectFinished(HelicopterData helicopter)
	{
		News news = new News( News.Type.YellowChopperFinished);
		int locationId = helicopter.GetLocationID();
		news.m_location = GlobeDataController.Instance().GetLocationData(locationId);
		news.m_helicopter = helicopter;
		news.m_coords = news.m_location.GetCoords();
		news.m_text = Localization.Get("TEXT_DisinfectChopperXFinishedAtY", news.m_helicopter.GetSquadName(), news.m_location.GetLocationName()) ;
		m_pending.Add(news);
	}

	private void OnHelicopterFullyRefueled(HelicopterData helicopter)
	{
		News news = new News( News.Type.HelicopterFullyRefueled);
		news.m_helicopter = helicopter;
		// Refuel news takes the helicopter's current position and leaves m_location null, so
		// clicking it selects only the helicopter.
		news.m_coords = helicopter.GetCurrentCoords();
		news.m_text = Localization.Get("TEXT_HelicopterXFinishedRefueling", news.m_helicopter.GetSquadName()) ;
		m_pending.Add(news);
	}

	private void Update () 
	{
		bool refreshUi = false;
		// Each item holds an absolute Time.time deadline, 30 seconds after it was created.
		int expired = m_news.RemoveAll(a=> (a.m_timeout < Time.time));
		if (expired > 0)
		{
			refreshUi = true;
		}
		if (m_pending.Count > 0)
		{
			m_news.AddRange(m_pending);
			// When several events arrive in the same frame, all of them are counted but only the
			// first is queued on the ticker.
			Notify(m_pending[0], false);
			m_pending.Clear();
			refreshUi = true;
		}
	
		if (refreshUi)
		{
			UpdateUi();
		}
	}

	private void UpdateUi()
	{
		m_numMessagesLabel.text = string.Empty + m_news.Count;

		if (m_root != transform)
		{
			m_root.gameObject.SetActive(m_news.Count != 0);
			m_grid.repositionNow = true;
		}
	}

	public void OnClick()
	{
		if (m_news.Count == 0)
		{
			return;
		}

		News news = m_news.PopFront();		
		// The label is refreshed straight away so the count reflects the item just taken.
		UpdateUi();
		GlobeController.Instance().AutoSpinToLocation(news.m_coords);
		if (news.m_helicopter != null)
		{
			FrontEndStateController.Instance().OnHelicopterSelected(news.m_helicopter);
		}
		if (news.m_location != null)
		{
			FrontEndStateController.Instance().OnInfectedNodeSelected(news.m_location);
		}
		Notify(news, true);
	}

	private void Notify(News news, bool instant)
	{
		if (instant)
		{
			BattleLogWidget.Instance().ShowTickerText(news.m_text, news.m_helicopter);
		}
		else
		{
			BattleLogWidget.Instance().QueueTickerText(news.m_text, news.m_helicopter);
		}
	}
}
