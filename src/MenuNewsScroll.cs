/*
 * Scrolls news texts right to left through a panel, alternating between the labels in
 * drawNewsLabelArray. Init copies the texts, falling back to one default text, and places the
 * first text on the first label. Each frame LabelMove moves the current label left. Once its end
 * nears the panel edge, NextLabelSetting loads the next text, with wraparound, onto the next
 * label, while the previous label keeps moving until it is fully out and is then reset to the
 * start position. Reset stops the scrolling.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuNewsScroll : MonoBehaviour 
{
	//==================================================================//
	// インスペクタ用変数
	//==================================================================//
	[SerializeField]
	[Header("---Newsの表示に使用するScrollView")]
	private UIScrollView	newsScrollView;

	[Header("---表示するUILabel配列(最大２個)")]
	[SerializeField]
	private UILabel[]		drawNewsLabelArray;

	[SerializeField]
	[Header("---移動スピード")]
	private float			moveSpeed = 1.0f;
	//==================================================================//


	//==================================================================//
	// メンバ変数
	//==================================================================//
	private List<string>	newsList;

	/// <summary>
	/// Label currently showing the newest text. nextNewsIndex is the index of that text in
	/// newsList.
	/// </summary>
	private int				drawLabelIndex;
	private int				nextNewsIndex;

	private bool			isInitEnd = false;

	/// <summary>
	/// The label still scrolling out, or -1 when no label is trailing.
	/// </summary>
	private int				prevDrawLabelIndex = -1;
	//==================================================================//


	private float scrollViewWidth {
		get { return newsScrollView.panel.GetViewSize().x; }
	}
	public float scrollPanelAlpha{
		set{ newsScrollView.panel.alpha = value; }
	}

	Vector3 labelStartPosition { get; set; }
	
	int drawTextLineSize { get; set; }
	int prevDrawTextLineSize {get; set; }
	float panelWidth { get; set; }

	void Awake()
	{
		labelStartPosition = drawNewsLabelArray[0].transform.localPosition;
	}

	void OnDestroy()
	{
		Reset();
	}

	/// <summary>
	/// Clears the texts, moves every label back to the shared start position and sets isInitEnd to
	/// false, so Update stops moving labels until Init runs again.
	/// </summary>
	public void Reset()
	{
		ListReset();

		foreach( UILabel label in drawNewsLabelArray )
		{
			label.text = string.Empty;
			label.transform.localPosition = labelStartPosition;
		}

		drawTextLineSize		= 0;
		prevDrawTextLineSize	= 0;

		panelWidth				= 0;
		drawLabelIndex			= 0;
		prevDrawLabelIndex		= -1;

		nextNewsIndex			= 0;
		isInitEnd				= false;
	}

	void ListReset()
	{
		if( newsList != null )
		{
			newsList.Clear();
			newsList.TrimExcess();
			newsList = null;
		}
	}

	public void Init( string[] _newsList )
	{
		// A null or empty input still produces one entry, the localised default text, so there is
		// always something to scroll.
		if( _newsList == null || _newsList.Length == 0 )
		{
			Reset();
			newsList = new List<string>();
			newsList.Add(UtilText.GetText("Tickers_Default","さぁクエストから冒険に出かけよう！"));
		}
		else
		{
			Reset();
			newsList = new List<string>( _newsList );
		}

		drawLabelIndex = nextNewsIndex = 0;
		panelWidth = scrollViewWidth;
		
		// The start position is captured again from label 0, and every label restarts from it.
		labelStartPosition = drawNewsLabelArray[drawLabelIndex].transform.localPosition;
		drawNewsLabelArray[drawLabelIndex].text = newsList[nextNewsIndex];
		drawTextLineSize = drawNewsLabelArray[drawLabelIndex].width;
		
		isInitEnd = true;
	}
	
	public void AddNewsList( string _newsText )
	{
		// Texts added before Init, or after Reset, are dropped.
		if( newsList == null )	{ return; }

		newsList.Add( _newsText );
	}

	public void AddNewsList( string[] _newsTextList )
	{
		if( newsList == null )	{ return; }
		
		newsList.AddRange( _newsTextList );
	}

	void Update()
	{
		if( isInitEnd == false )	{ return; }

		LabelMove();
	}

	void LabelMove()
	{
		if( newsList == null || newsList.Count == 0 ) { return; }

		// Moves at moveSpeed units per second, independent of frame rate.
		drawNewsLabelArray[drawLabelIndex].transform.Translate( -moveSpeed * Time.deltaTime, 0.0f, 0.0f );

		// Example: with panelWidth 600 and text width 1000, the next text starts once x drops
		// below -700. This label is then reset once x is below -1300.
		if( drawNewsLabelArray[drawLabelIndex].transform.localPosition.x <
		    -(drawTextLineSize - panelWidth/2) )
		{
			NextLabelSetting();
		}

		if( prevDrawLabelIndex != -1 )
		{
			drawNewsLabelArray[prevDrawLabelIndex].transform.Translate( - moveSpeed * Time.deltaTime, 0.0f, 0.0f );

			if( drawNewsLabelArray[prevDrawLabelIndex].transform.localPosition.x <
			    -(prevDrawTextLineSize + panelWidth/2) )
			{
				MoveLabelReset();
			}
		}
	}

	void NextLabelSetting()
	{
		// If an older label is still trailing, it is reset first, so at most two labels move at
		// once.
		if( prevDrawLabelIndex != -1 )
		{
			MoveLabelReset();
		}

		prevDrawLabelIndex = drawLabelIndex;
		prevDrawTextLineSize = drawTextLineSize;

		drawLabelIndex = drawLabelIndex + 1;
		if( drawLabelIndex >= drawNewsLabelArray.Length )
		{
			drawLabelIndex = 0;
		}

		nextNewsIndex = nextNewsIndex + 1;
		if( nextNewsIndex >= newsList.Count )
		{
			nextNewsIndex = 0;
		}

		drawNewsLabelArray[drawLabelIndex].text = newsList[nextNewsIndex];
		drawTextLineSize = drawNewsLabelArray[drawLabelIndex].width;
	}

	void MoveLabelReset()
	{
		drawNewsLabelArray[prevDrawLabelIndex].transform.localPosition = labelStartPosition;
		prevDrawLabelIndex = -1;
	}
}
