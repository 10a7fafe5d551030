/*
 * Shows a speech bubble that pops in with an elastic scale tween and can be closed by a tap only
 * after that tween ends. A horizontal bubble sets one Text. A vertical bubble lays the message out
 * one character at a time: it clones textBoxPrefab into the column objects of
 * verticalMessageBoxsPos, with a fixed vertical step and per-glyph nudges. Closing goes through
 * the FukidashiModel given to init.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;

public class FukidashiUI:MonoBehaviour {
	[SerializeField]
	private Text message;
	[SerializeField]
	private bool isVerticalType;
	[SerializeField]
	private GameObject textBoxPrefab;
	[SerializeField]
	private Font font;
	[SerializeField]
	private List<GameObject> verticalMessageBoxsPos;

	/// <summary>
	/// Small kana and punctuation that sit off-centre in vertical writing; CheckMojiOffSetList uses
	/// this list to pick the glyphs that get shifted.
	/// </summary>
	private List<char> OffSetList = new List<char>{'ぁ','ぃ','ぅ','ぇ','ぉ','ゕ','ゖ',
													'っ','ゃ','ゅ','ょ','ゎ','ァ','ィ',
													'ゥ','ェ','ォ','ヵ','ヶ','ッ','ャ',
													'ュ','ョ','ヮ','、','。','！','―'
	};

	private bool canClose;

	private FukidashiModel myFukidashiModel;
	public FukidashiModel MyFukidashiModel {
		get { 
			return myFukidashiModel;
		}
	}
	
	public void init(FukidashiModel model, string message) {
		if(isVerticalType) {
			SetUpVerticalTypeFukidashiMessage (message);
		}else{
			this.message.text = message;
		}

		myFukidashiModel = model;

		// Starts at zero scale so the tween grows it to full size; canClose turns true in
		// OnCompletedFukidashiTween, the oncomplete callback iTween calls on this object.
		this.gameObject.transform.localScale = Vector3.zero;
		PlayBeginTween ();
	}

	private void PlayBeginTween() {
		iTween.ScaleTo (this.gameObject, iTween.Hash (
			"scale", Vector3.one,
			"time",1f,
			"easeType", "easeOutElastic",
			"oncomplete","OnCompletedFukidashiTween"
		));	
	}

	private void OnCompletedFukidashiTween() {
		canClose = true;
	}

	public void OnClickFukidashiUI() {
		if (!canClose) {
			Debug.Log ("吹き出しまだ閉じられない");
			return;
		}

		OnCloseFukidashi ();
	}

	// 吹出しを縦長に
	private void SetUpVerticalTypeFukidashiMessage(string message) {
		// Glyphs fill the column at currentTargetPos, each placed paddingY (42) below the previous
		// one starting from y 174. A column takes at most 11 glyphs, and a newline also starts the
		// next column. Messages of 22 characters or fewer start at column 1 and reposition columns
		// 1 and 2, with different offsets for the sit and stand bubble clones.
		var currentTargetPos = 0;
		var paddingY = 42;
		var typicalStartPos = new Vector3 (0, 174, 0);
		var startPos = typicalStartPos;

		//[二行表示限定] 一列の文字数が10以下の場合、糸の高さ調整 22
		if (message.Length <= 22) {
			currentTargetPos = 1;

			if (gameObject.name == "SitFukidashi(Clone)") {
				verticalMessageBoxsPos [currentTargetPos].GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (15, 25, 0);
				verticalMessageBoxsPos [currentTargetPos+1].GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (-40, 25, 0);
			}else{
				verticalMessageBoxsPos [currentTargetPos].GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (5, 25, 0);
				verticalMessageBoxsPos [currentTargetPos+1].GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (-50, 25, 0);
			}
		}

		//[三列、三行表示限定] 二列説明文章が全て記入されていない場合。列の生成位置調整
		if (message.Length <= 11) {
			// Short messages move the starting column and lower the start point. Example: 8
			// characters gives (11 - 8) * 42 / 3 = 42 in integer arithmetic, so the first glyph
			// starts at y 132 instead of 174.
			var targetPos = new Vector3(0, 0, 0);

			if(message.Length <= 8) {
				if (gameObject.name == "SitFukidashi(Clone)") {
					targetPos = new Vector3(-8, 0, 0);
				}
				else if (gameObject.name == "StandFukidashi(Clone)") {
					targetPos = new Vector3(-20, 0, 0);
				}

			}
			else {
				if (gameObject.name == "SitFukidashi(Clone)") {
					targetPos = new Vector3(-8, 30, 0);
				}
				else if (gameObject.name == "StandFukidashi(Clone)") {
					targetPos = new Vector3(-20, 30, 0);
				}
			}

			verticalMessageBoxsPos [currentTargetPos].GetComponent<RectTransform> ().anchoredPosition3D = targetPos;

			var paddingMessage = (11 - message.Length) * 42 / 3; //列の不足分を、行の計算
			startPos = new Vector3(startPos.x, startPos.y - paddingMessage, startPos.z);
		}


		foreach (char c in message) {
			// The column fill is the current column object's child count, so glyphs already placed
			// there count too; past the last column, the index is clamped to that column.
			if (c == '\n' || GetAnyOneMessagePosChilds(verticalMessageBoxsPos[currentTargetPos]) >= 11) {
				currentTargetPos++;
				if (currentTargetPos > verticalMessageBoxsPos.Count - 1) {
					currentTargetPos = verticalMessageBoxsPos.Count - 1;
				}

				startPos = typicalStartPos;
				if(c == '\n') {
					continue;
				}
			}

			if (GetAnyOneMessagePosChilds (verticalMessageBoxsPos[currentTargetPos]) > 0) {
				startPos = new Vector3 (startPos.x, startPos.y - paddingY, startPos.z);
			}

			// Offset glyphs shift right and up, the full stop and comma the most (+27, +24). Any
			// other glyph resets x to 0 so an earlier offset does not carry over.
			if (CheckMojiOffSetList (c)) {
				if (c == '。' || c == '、') {
					startPos = new Vector3 (startPos.x + 27, startPos.y + 24, startPos.z);
				} else if (c == '！') {
					startPos = new Vector3 (startPos.x - 1.5f, startPos.y + 3, startPos.z);
				}
				else if (c == '―') {
					startPos = new Vector3 (startPos.x, startPos.y - 6, startPos.z);
				} 
				else {
					startPos = new Vector3 (startPos.x + 3, startPos.y + 6, startPos.z);
				}
			} else {
				startPos = new Vector3 (0, startPos.y, startPos.z);
			}

			var mes = Linker.Get<CloneObjectCreater> ().Create (textBoxPrefab, verticalMessageBoxsPos[currentTargetPos].transform);

			if (c == '♥') {
				mes.GetComponent<Text> ().font = font;
			}

			// Long dashes and the ellipsis are rotated 90 degrees to run vertically, and the wave
			// dash is rotated the same way, then drawn as an ASCII tilde.
			if (c == 'ー' ||  c == '―' || c == '…') {
				mes.transform.localEulerAngles = new Vector3 (0, 0, 90);
				startPos = new Vector3(startPos.x + 5, startPos.y - 3, startPos.z);
			}
			if (c == '～') {
				mes.transform.localEulerAngles = new Vector3 (0, 0, 90);
				startPos = new Vector3(startPos.x, startPos.y - 2, startPos.z);
			}

			mes.GetComponent<RectTransform> ().anchoredPosition3D = startPos;
			// x is reset after placement, while y is kept as the running position for the next
			// glyph.
			startPos = new Vector3 (0, startPos.y, startPos.z);
			mes.transform.localScale = Vector3.one * 0.5f;

			if (c == '～') {
				mes.GetComponent<Text> ().text = "~";
			} else {
				mes.GetComponent<Text> ().text = c.ToString ();
			}

		}
	}

	private int GetAnyOneMessagePosChilds(GameObject messagePos) {
		return messagePos.transform.childCount;
	}

	private bool CheckMojiOffSetList(char moji) {
		var isOffSetList = false;

		foreach (var obj in OffSetList) {
			if (obj == moji) {
				isOffSetList = true;
				break;
			}
		}

		return isOffSetList;
	}

	private void OnCloseFukidashi() {
		myFukidashiModel.CloseFukidashi ();
	}

	private void OnDestroy() {
		myFukidashiModel = null;
	}
}
