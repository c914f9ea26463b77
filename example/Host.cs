// The game's start: a console host that does Unity's part. It registers the scenes (Scenes.cs), starts at scene 0,
// runs frames of a fixed step and takes typed commands, one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	public static void Main()
	{
		Start();
		string line;
		// The loop ends at the end of input, on a line reading quit, or once the game calls
		// Application.Quit; an exception from one command is printed and the next line is read.
		while (!Application.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
		}
	}

	public static void Start()
	{
		Scenes.Register();
		PlayerLoop.Boot();
	}

	public static void Run(string line)
	{
		string[] words = line.Trim().Split(' ');
		// Everything after the command word, rejoined with single spaces, so names with spaces
		// such as "Act - 2/1" reach Find whole.
		string name = string.Join(" ", words.Skip(1));
		switch (words[0])
		{
			case "wait":
				// Seconds become frames at the fixed step: "wait 1" at a step of 0.02 runs 50
				// frames, and it stops early if the game quits.
				for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / PlayerLoop.step); i > 0 && !Application.quit; i--)
					PlayerLoop.Frame();
				break;
			case "key":
				// The key counts as down for this one frame only, since Frame clears Input.keys at
				// its end.
				Input.keys.Add(Enum.Parse<KeyCode>(words[1]));
				PlayerLoop.Frame();
				break;
			case "touch":
				Input.touches = new[] { new Touch { phase = TouchPhase.Began } };
				PlayerLoop.Frame();
				break;
			case "click":
				// Only active objects can be clicked, and the listeners run at once, with no frame
				// in between.
				var button = Find(name, false)?.GetComponent<Button>();
				if (button && button.interactable)
					button.onClick.Invoke();
				else
					Console.WriteLine(name + " can't be clicked");
				break;
			case "enter":
			case "exit":
				var a = Find(words[1], false)?.GetComponent<Collider2D>();
				var b = Find(words[2], false)?.GetComponent<Collider2D>();
				// Both objects must be active with enabled colliders; each then gets the trigger
				// message with the other's collider, as both sides of a contact would.
				if (!a || !b || !a.enabled || !b.enabled)
				{
					Console.WriteLine(words[1] + " and " + words[2] + " can't touch");
					break;
				}
				string message = words[0] == "enter" ? "OnTriggerEnter2D" : "OnTriggerExit2D";
				a.gameObject.SendMessage(message, b);
				b.gameObject.SendMessage(message, a);
				break;
			case "send":
				// Inactive objects can be reached here; an optional fourth word is passed as an
				// int, otherwise the method gets no argument.
				Find(words[1], true).SendMessage(words[2], words.Length > 3 ? int.Parse(words[3]) : null);
				break;
			case "show":
				// Without a name this prints the labels drawn by OnGUI in the last frame.
				Console.WriteLine(words.Length == 1 ? "labels: " + string.Join(" | ", GUI.labels) : Describe(Find(name, true)));
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	// An object by name, or by a path of names ending in it ("Act - 2/1"), as GameObject.Find takes it.
	public static GameObject Find(string path, bool includeInactive)
	{
		string[] names = path.Split('/');
		// Matching runs from the last name back through the parents, so a path need not reach the
		// root; the first match in creation order wins.
		return PlayerLoop.objects.FirstOrDefault(g => (includeInactive || g.activeInHierarchy) && Named(g.transform, names, names.Length - 1));
	}

	static bool Named(Transform t, string[] names, int i) => t != null && t.name == names[i] && (i == 0 || Named(t.parent, names, i - 1));

	static string Describe(GameObject g)
	{
		if (g == null)
			return "no such object";
		string s = g.name + (g.activeInHierarchy ? " active" : " inactive") + ", layer " + g.layer + ", at " + g.transform.localPosition + ", turned " + g.transform.eulerAngles.z.ToString("0");
		if (g.GetComponent<Text>())
			s += ", text \"" + g.GetComponent<Text>().text + "\"";
		if (g.GetComponent<Graphic>())
			s += ", colour " + g.GetComponent<Graphic>().color;
		if (g.GetComponent<SpriteRenderer>())
			s += ", colour " + g.GetComponent<SpriteRenderer>().color + " on " + g.GetComponent<SpriteRenderer>().sortingLayerName;
		if (g.GetComponent<Button>())
			s += g.GetComponent<Button>().interactable ? ", interactable" : ", not interactable";
		if (g.GetComponent<Collider2D>())
			s += g.GetComponent<Collider2D>().enabled ? ", collider on" : ", collider off";
		var audio = g.GetComponent<AudioSource>();
		if (audio)
			s += ", sound played " + audio.plays + " times" + (audio.clip ? ", clip " + audio.clip.name : "") + (audio.mute ? ", muted" : "");
		var animator = g.GetComponent<Animator>();
		if (animator)
			s += ", animator triggers [" + string.Join(" ", animator.triggers) + "] bools [" + string.Join(" ", animator.bools.Select(p => p.Key + "=" + p.Value)) + "]";
		return s;
	}
}
