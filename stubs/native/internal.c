/* Stand-in for the iPhone-side natives (StoreKit store, Flurry analytics) reached by DllImport("__Internal"). */
#include <stdio.h>

/* .NET marshals C# bool as a 4-byte int and string as a NUL-terminated char*. */

/* Store: it answers unpaid. Nothing here ever grants, restores or reports a purchase. */
int _InitializeStore(void)
{
	printf("[store] InitializeStore: ready\n");
	fflush(stdout);
	return 1;
}

int _CanMakePayments(void)
{
	printf("[store] CanMakePayments: no\n");
	fflush(stdout);
	return 0;
}

void _PurchaseNonConsumableProduct(const char *productIdentifier)
{
	printf("[store] PurchaseNonConsumableProduct: %s - payments disabled, nothing bought\n",
		productIdentifier ? productIdentifier : "(null)");
	fflush(stdout);
}

void _RestoreCompletedTransactions(void)
{
	printf("[store] RestoreCompletedTransactions: nothing to restore\n");
	fflush(stdout);
}

/* Flurry analytics: print what is given. */
static const char *str(const char *s) { return s ? s : "(null)"; }

void _StartSession(const char *apiKey)
{
	printf("[flurry] StartSession: %s\n", str(apiKey));
	fflush(stdout);
}

void _LogEvent(const char *eventName, int timed)
{
	printf("[flurry] LogEvent: %s timed=%d\n", str(eventName), timed ? 1 : 0);
	fflush(stdout);
}

void _LogEventWithParameters(const char *eventName, int paramsSize, const char **paramKeys,
	const char **paramValues, int timed)
{
	int i;
	printf("[flurry] LogEventWithParameters: %s timed=%d", str(eventName), timed ? 1 : 0);
	for (i = 0; i < paramsSize && paramKeys && paramValues; i++)
		printf(" %s=%s", str(paramKeys[i]), str(paramValues[i]));
	printf("\n");
	fflush(stdout);
}
