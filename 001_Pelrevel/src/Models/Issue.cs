/*
 * Turns an issue and its replies into display-ready values, either straight from JSON or from an
 * IssueItem. Both paths set the title, the open and permission flags, and the related id. The
 * first reply's message becomes IssueDescription, and the raised-on timestamp becomes the text
 * "short date - short time", which follows the current culture.
 */
using System.Collections.Generic;
using Pelrevel.BusinessLayer.Model;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Newtonsoft.Json;
using SelfServicePCL;
using Xamarin.Forms.Internals;

namespace Pelrevel.Models
{
	public class Issue
	{
		public long Id { get; set; }
		public string Title { get; set; }
		public string IssueDescription { get; set; }
		public string RaisedOn { get; set; }
		public List<Reply> Replies { get; set; }
		public bool Open { get; set; }
		public bool AllowActions { get; set; }
		public bool AllowReading { get; set; }
		public bool ServiceRelated { get; set; }
		public string RelatedId { get; set; }

		/// <summary>
		/// Newtonsoft matches these parameters to JSON properties by name. That is how typeDesc
		/// fills Title.
		/// </summary>
		[JsonConstructor]
		public Issue(long id, string typeDesc, long raisedOnDt, List<Reply> replies, bool open, bool allowActions, bool allowReading, bool serviceRelated, string relatedId)
		{
			Id = id;
			Title = typeDesc;
			// If replies is null, IssueDescription stays null. An empty list gives "".
			if (replies != null)
			{
				IssueDescription = replies.Count > 0 ? replies[0].Message : "";
			}
			var raisedOnDate = Helper.DateTimeFromJava(raisedOnDt);
			RaisedOn = raisedOnDate.ToShortDateString() + " - " + raisedOnDate.ToShortTimeString();
			Replies = replies;
			Open = open;
			AllowActions = allowActions;
			AllowReading = allowReading;
			ServiceRelated = serviceRelated;
			RelatedId = relatedId;
		}

        public Issue(IssueItem item)
        {
			var replies = new List<Reply>();
			// item.replies is looped over directly, so a null list throws. Each responder's icon
			// colour is chosen by whether the responder is the customer.
			foreach (ReplyItem reply in item.replies)
			{
				var responder = new Responder(reply.responder.name, reply.responder.customer);
				responder.IconColor = responder.IsCustomer ? ColourHelper.CustomerIconColour : ColourHelper.OperatorIconColour;
				var formattedReply = new Reply(responder, reply.dateAndTime, reply.message);
				replies.Add(formattedReply);
			}
			
			Id = item.id;
			Title = item.typeDesc;
			if (replies != null)
			{
				IssueDescription = replies.Count > 0 ? replies[0].Message : "";
			}
			// Here raisedOnDt is nullable. When it is null, RaisedOn stays null instead of
			// becoming formatted text.
			if (item.raisedOnDt != null)
			{
				var raisedOnDate = Helper.DateTimeFromJava((long)item.raisedOnDt);
				RaisedOn = raisedOnDate.ToShortDateString() + " - " + raisedOnDate.ToShortTimeString();
			}
			
			Replies = replies;
			Open = item.open;
			AllowActions = item.allowActions;
			AllowReading = item.allowReading;
			ServiceRelated = item.serviceRelated;
			RelatedId = item.relatedId;
        }
    }
}
