/*
 * Keeps the touch zones of one pane in a Hashtable keyed by id. Each GFace is created with the
 * owning pane. Before a zone is dropped, its mouse handlers are detached, so removed zones stop
 * reacting to clicks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace GSlide
{
	public class GFaceList
	{
		public Hashtable faceList;
		public GPane owner;
		public string activeTouchFace = "";
	
		public GFaceList(GPane ownerForm)
		{
            owner = ownerForm;
			faceList = new Hashtable();
		}

		public void Clear() {
			GFace face;
			foreach (DictionaryEntry de in faceList) {
					face = (GFace)de.Value;
					face.Deattach();
			}
			faceList.Clear();
			System.GC.Collect();
		}

		public void Clear(string ids) {
			GFace face;
			ArrayList a = Program.JSONtoHash(ids);
			foreach (string s in a)
		    {
				if (faceList.Contains(s)) {
					face = (GFace)faceList[s];
					face.Deattach();
					faceList.Remove(s);
				}
				
			}
		}

		/// <summary>
		/// Hashtable.Add throws ArgumentException if the id is already present, so ids must be
		/// unique.
		/// </summary>
		public void Add(string id, int left, int top, int width, int height, string downAction, string upAction)
		{
			faceList.Add(id, new GFace(id, owner, new Rectangle(left, top, width, height), downAction, upAction));
		}	
	}
}
