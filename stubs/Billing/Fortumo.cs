// Stand-in for the Fortumo carrier-billing plug-in's static API. Nothing is ever billed: a payment
// is refused (its broadcast message answers Failed) and a status check answers NotSent.
using System;
using System.Collections.Generic;

namespace FortumoPay
{
	public static class Fortumo
	{
		static long lastMessageId;
		static readonly Queue<long> broadcast = new Queue<long>();
		static readonly Dictionary<long, PaymentResponse> responses = new Dictionary<long, PaymentResponse>();

		public static void EnablePaymentBroadcast(string permission)
		{
		}

		public static void SetLoggingEnabled(bool enabled)
		{
		}

		public static void MakePayment(PaymentRequest request)
		{
			lastMessageId++;
			PaymentResponse response = new PaymentResponse();
			response.billingStatus = MessageStatus.Failed;
			response.serviceId = request.serviceId;
			response.creditAmount = "0";
			responses[lastMessageId] = response;
			broadcast.Enqueue(lastMessageId);
		}

		public static MessageStatus GetNonConsumablePaymentStatus(string serviceId, string appSecret, string productName)
		{
			return MessageStatus.NotSent;
		}

		// 0 when no payment message has arrived.
		public static long PullBroadcastMessageId()
		{
			return broadcast.Count > 0 ? broadcast.Dequeue() : 0;
		}

		public static void QueryPaymentResponse(long messageId, Action<PaymentResponse> callback)
		{
			PaymentResponse response;
			if (!responses.TryGetValue(messageId, out response))
			{
				response = new PaymentResponse();
				response.billingStatus = MessageStatus.NotSent;
			}
			responses.Remove(messageId);
			callback(response);
		}
	}
}
