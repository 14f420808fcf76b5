/*
 * Shows a random tip, split into a title and a body, with a four-digit number. Awake chooses the
 * text source: the list from Global when Global reports one, otherwise the values of the built-in
 * dictionary. It then shows a first tip. Each tap calls TextSet again, which draws a random index
 * other than the one now shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class TipsLogic : MonoBehaviour {
	[SerializeField]
	private UILabel id;
	[SerializeField]
	private UILabel tipsTitle;
	[SerializeField]
	private UILabel tips;
	/// <summary>
	/// Either the list returned by Global or a new list filled from dic; texCnt caches its count
	/// once, in Awake.
	/// </summary>
	private List<string> texList;
	private int texCnt;
	/// <summary>
	/// Index of the tip on screen now, kept so the next pick can differ from it.
	/// </summary>
	private int rand;

	/// <summary>
	/// Only the values are used, and never the keys. In each value, the text before the first
	/// newline becomes the title and the rest becomes the body.
	/// </summary>
	private Dictionary<string, string> dic = new Dictionary<string, string>()
	{
		{"1", "◆ニーベルングの繭\nこの世はニーベルングの繭から生まれたと云われている。\n繭の中心には、世界の理そのものである高エネルギーが存在し、それが地母神と五人の神を、そして母なる大地アスガルドを生み出した。今もその名残として世界の誕生と共に破れた繭が世界中で見受けられる。"},
		{"2", "◆アスガルド\nニーベルングの繭から生まれた大地アスガルド。\nアスガルドには人間や植物、動物といった地球で馴染みあるモノ以外に、ガーディアンと呼ばれる魔力を持つモノが存在し、神も実在していたモノとされる。"},
		{"3", "◆リベルタス王国\n巨額の富を生むライン鉱石の産出国であり、\nアスガルドにいくつか存在する国の中で最も\n古く権威を持ち、王国を囲む５公国を配下に\nおく宗主国である。\n政治の中心であるため厳格な雰囲気。\n物流はここに集まってくるので、賑やかで\n文化芸術的には最高峰のものがそろっている。"},
		{"4", "◆５大公国\nリベルタスを囲うように位置する５つの公国\n風神ヴォータンを祭る学術国家アルマータ\n水神エギルを祭る離島の小国オステンベルク\n闇神ノートを祭る最北の騎士団国ノルデバルト\n火神ムスペルを祭る貿易国家メリディアナ\n光神バルドルを祭る科学技術国ゼファートン"},
		{"5", "◆ライン鉱石\nリベルタス王国の北西に位置するライン鉱山でのみ採取できる、黄金にもたとえられる魔力を持つ鉱石。\n人間が生活に必要なエネルギーもすべてこの鉱石で賄われている。"},
		{"6", "◆ラインリング\nガーディアンを使役するために、ライン鉱石を\n加工して作られた指環。宿したガーディアンに\n応じて形状を武器へと変えることができる。\nこの指環を通して契約したガーディアンはその\n主が死ぬか指環を外してしまうと体の形状を\nこの世に保つことができなくなってしまう。"},
		{"7", "◆神々\nニーベルングの繭から生まれた６つの創生神。\n地母神エルダ、火神ムスペル、水神エギル、\n風神ヴォータン、光神バルドル、闇神ノート。\nエルダは大地アスガルドを象徴とする為ガーディアンを持たないが、他の５大創造神はそれぞれの属性系統と同じガーディアンを生み出した。"},
		{"8", "◆ガーディアン\n神々を守るために生まれし魔力を持つモノ。\nその形は竜や獣のものも多いが、人間と同じ\nように手足を持ち二脚で立つモノが多い。"},
		{"9", "◆人間\nガーディアンと異なり、\n魔力を持たない代わりに文明を持つモノ。\nその文明の末、ラインリングを生み出したと\n云われるが・・・"},
		{"10", "◇属性をマスターしよう！\n属性は火・水・風・光・闇と\n優劣を持たない無の６種類。\n\n敵の弱点属性で攻撃することで\nより大きなダメージを与えられるよ。"},
		{"11", "◇ガーディアンを強化しよう！\nガーディアンを強化合成してレベルを上げよう。\nHPや攻撃力が格段に上がりますよ！\n強化の素材には”ゾウマ”を使うと一気に経験値が得られるよ。"},
		{"12", "◇大剣 (アタック)\n動きが遅く、攻撃時の隙は大きいですが、\n圧倒的な攻撃性能で、その一撃は最高ダメージを叩き出します。"},
		{"13", "◇槍 (ブレイク)\nブレイク性能が高く、防御性能がやや高いです。\n最も平均的な性能で安定感があります。"},
		{"14", "◇斧 (ブレイク)\nブレイク性能が非常に高い武器です。\n防御力の高い敵にはまず斧でアーマーブレイクを狙いましょう。"},
		{"15", "◇長剣 (ラピッド)\n攻撃力は低いですが、攻撃速度が抜群に速く、\n圧倒的な手数でチェインを稼ぎます。\nチェイン数を上げて、高ダメージで敵を\n圧倒しましょう。"},
		{"16", "◇弓 (ラピッド)\n攻撃速度が速く、敵の後列をターゲットすることが出来ます。\n後列にいるお邪魔な敵を先に倒すのも戦略です。"},
		{"17", "◇盾 (ディフェンス)\nジャスト防御のタイミングが長く、防御能力に\n長けています。\nまた唯一、攻撃することでVTを溜められることができる武器です。"},
		{"18", "◇杖 (MAG・ENH・JAM・HEL)\n魔法攻撃をすることができます。\n杖によってタイプが異なるのが特徴です。\n\nMAG(マジック):攻撃系スキルを使えます\nENH(エンハンス):支援/強化系スキルを使えます\nJAM(ジャム):撹乱/弱体系スキルを使えます\nHEL(ヒール):回復系スキルを使えます"},
		{"19", "◇アビリティ\nアビリティとは、ユーザーのさまざまな能力を\n上昇させるものです。\nアビリティＰｔを使うことでアビリティLvを\n上げることができます。\nアビリティはプレイヤーランクが１２を超えると解放されます。"},
		{"20", "◇ジュエル\nガーディアンに装備させることで\nさまざまな恩恵を与えられる装備品です。\nお気に入りのガーディアンを自己流に\nパワーアップさせましょう。\nジュエルは主に公国で素材を使って製造\nすることができます。"},
	};

	private void Awake () {
		// Created empty first and replaced by Global's list when one exists.
		texList = new List<string>();

		if ( Global.isTipsText() ){
			texList = Global.GetTipsText().GetTextList();
		}
		else{
			foreach ( string texts in dic.Values ){
				texList.Add(texts);
			}
		}

		texCnt = texList.Count;
		// first is true because no tip has been shown yet, so any index is accepted.
		TextSet(true);
	}

	private void TextSet ( bool first = false ){
		while ( true ){
			// The int overload of Random.Range excludes the upper bound, giving 0 to texCnt-1; the
			// draw repeats until it differs from the current index.
			int i = Random.Range(0, texCnt);
			
			if ( first || rand != i ){
				rand = i;
				break;
			}
		}
		
		string text = texList[rand];
		// Every text needs at least one newline to split on; for example, "A\nB\nC" gives the
		// title "A" and the body "B\nC".
		tipsTitle.text = text.Substring(0, text.IndexOf("\n"));
		tips.text = text.Substring(text.IndexOf("\n") + 1);
		// Shows the index as a 1-based number padded to four digits; for example, index 4 shows
		// "0005".
		id.text = (rand+1).ToString("0000");
	}

	public void OnClicked () {
		TextSet();
	}
}
