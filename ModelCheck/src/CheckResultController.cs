/*
 * Saves and loads a CheckResultModel's state in the current document's storage as JSON, and sends
 * update and repair of single results to a checker made for each result's kind.
 * ReadDataFromDocument resets the model and then fills three parts of it: all results, a graphic
 * table keyed by integer id, and ignored results. WriteData2Document writes the same three parts
 * back in the same form. Graphic table keys are stored as strings because that storage maps
 * strings to strings.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit2GFCModel;
using Revit2GFCCore;
using System.Web.Script.Serialization;
namespace ModelCheck
{
	public class CheckGraphic
	{
		public CheckGraphic()
		{
			ValidColor = false;
			Red = 0;
			Blue = 0;
			Green = 0;
			FillPatternId = -1;
		}
		public bool ValidColor { get; set; }
		public byte Red { get; set; }
		public byte Blue { get; set; }
		public byte Green { get; set; }
		public int FillPatternId { get; set; }
	}
	/// <summary>
	/// Both equality and hash use CheckResult's own Equals and GetHashCode, so this comparer adds
	/// no rule of its own; a null left argument throws NullReferenceException.
	/// </summary>
	class CheckResultComparer : IEqualityComparer<CheckResult>
	{
		public static CheckResultComparer Comparer = new CheckResultComparer();
		public bool Equals(CheckResult left, CheckResult right)
		{
			if (left.Equals(right)) return true;
			return false;
		}
		public int GetHashCode(CheckResult obj) { return obj.GetHashCode(); }
	}
	public class CheckResultController
	{
		public static void ReadDataFromDocument(CheckResultModel model)
		{
			// The loads below append with AddRange and assign into GraphicTable rather than
			// replace, so the reset has to come first.
			model.Resert(true);
			JavaScriptSerializer jss = new JavaScriptSerializer();
			string results = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetCheckResult();
			if (!string.IsNullOrEmpty(results))
			{
				model.Total.AddRange(jss.Deserialize<List<CheckResult>>(results));
			}

			Dictionary<string, string> graphics = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetGraphicTable();
			if (graphics != null)
			{
				foreach (KeyValuePair<string, string> item in graphics)
				{
					int id = 0;
					// Keys that are not integers are skipped silently; keys "1" and "01" both
					// parse to 1, and the later one overwrites the earlier.
					if (int.TryParse(item.Key, out id))
					{
						CheckGraphic graphic = jss.Deserialize<CheckGraphic>(item.Value);
						model.GraphicTable[id] = graphic;
					}
				}
			}

			results = StoragerManager.GetInstance(RevitModel.Current().CurDocument).GetIgnoreCheckResult();
			if (!string.IsNullOrEmpty(results))
			{
				model.IgnoreResults.AddRange(jss.Deserialize<List<CheckResult>>(results));
			}
		}
		public static void WriteData2Document(CheckResultModel model)
		{
			JavaScriptSerializer jss = new JavaScriptSerializer();
			StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetCheckResult(jss.Serialize(model.Total));
			Dictionary<string, string> graphics = new Dictionary<string, string>();
			foreach (KeyValuePair<int, CheckGraphic> item in model.GraphicTable)
			{
				// An int key such as 42 is stored as "42", which int.TryParse on read turns back
				// into 42.
				graphics[item.Key.ToString()] = jss.Serialize(item.Value);
			}
			StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetGraphicTable(graphics);
			StoragerManager.GetInstance(RevitModel.Current().CurDocument).SetIgnoreCheckResult(jss.Serialize(model.IgnoreResults));
		}

		/// <summary>
		/// The result is only marked Perfect and resumed when the checker reports the problem gone;
		/// on false the result is left untouched.
		/// </summary>
		public static bool Update(CheckResultModel model, CheckResult result)
		{
			ElementChecker checker = CheckerFactory.CreateChecker(result.CheckKind, model.CurRevitData);
			if (!checker.Update(result)) return false;
			result.Perfect = true;
			Resume(model, result);
			return true;
		}

		/// <summary>
		/// Same flow as Update, but a successful repair also moves State to RepairState.OK.
		/// </summary>
		public static bool Repair(CheckResultModel model, CheckResult result)
		{
			ElementChecker checker = CheckerFactory.CreateChecker(result.CheckKind, model.CurRevitData);
			if (!checker.Repair(result)) return false;
			result.State = RepairState.OK;
			result.Perfect = true;
			Resume(model, result);
			return true;
		}

		public static bool Location(UIDocument uiDoc, CheckResultModel model, CheckResult result)
		{
			// Checkers' Update clears CanLocation when the checked element no longer exists, so
			// such results are refused here.
			if (!result.CanLocation) return false;
			return true;
		}

		public static bool Resume(CheckResultModel model, CheckResult result)
		{
			return true;
		}
	}
}
