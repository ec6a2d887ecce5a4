/* winscard.c - stand-in for winscard.dll (Windows PC/SC) with an ACS ACR1252-style contactless
 * reader and one ISO 14443 card, for PCSC.cs (ralveRo2lib) and SmartCardReader.cs (meldaRen).
 * Built as libwinscard.so; Mono maps DllImport("winscard.dll") to it.
 *
 * Settings (environment variables, read on every call):
 *   WINSCARD_READERS   reader names separated by ';' (unset or empty: no readers).
 *   WINSCARD_CARD_UID  UID of the card lying on the readers, in hex; spaces, ':' and '-' are
 *                      ignored (unset, empty or not hex: no card). The card is on every reader.
 * State kept for the process: each reader's RF field (starts on), switched by the escape command
 * FF 68 02 01 (off) / FF 68 02 00 (on) through SCardControl(0x3136B0), logged on stderr. While a
 * reader's field is off no card answers there; a shared handle opened before the field went off
 * stays dead (SCARD_W_REMOVED_CARD).
 *
 * Windows ABI: handles are pointer-sized (SCARDCONTEXT and SCARDHANDLE are ULONG_PTR), each the
 * address of its slot here; lengths and protocols are 32 bits (DWORD); strings are
 * single-byte (Mono 6.8 on Linux marshals LPTStr with CharSet.Auto as UTF-8 char*). The length
 * slots are in/out as on Windows (the callers' `out uint` arrive holding the buffer size).
 * Answers: SCardTransmit FF CA 00 00 Le (Get Data, UID) -> UID 90 00 (6C nn if Le is too short),
 * anything else 6D 00; SCardGetAttrib(SCARD_ATTR_ATR_STRING) -> PC/SC part 3 contactless ATR
 * (card name from UID length: 4 bytes MIFARE Classic 1K, 7 bytes Ultralight). */
#include <ctype.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint32_t u32;
typedef uintptr_t hnd;
enum { MAXR = 16, MAXH = 1024, PROTO_T1 = 2, SHARE_DIRECT = 3,
       ATTR_ATR = 0x90303, IOCTL_ESCAPE = 0x3136B0 };
#define E_INVALID_HANDLE      0x80100003u
#define E_INVALID_PARAMETER   0x80100004u
#define E_NO_MEMORY           0x80100006u
#define E_INSUFFICIENT_BUFFER 0x80100008u
#define E_UNKNOWN_READER      0x80100009u
#define E_NO_SMARTCARD        0x8010000Cu
#define E_PROTO_MISMATCH      0x8010000Fu
#define E_INVALID_VALUE       0x80100011u
#define E_UNSUPPORTED_FEATURE 0x80100022u
#define E_NO_READERS          0x8010002Eu
#define W_REMOVED_CARD        0x80100069u

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static char names[MAXR][256];
static int nreaders;
static unsigned char field_off[MAXR];
static u32 field_gen[MAXR];                 /* bumped when a field goes off: old card sessions die */
static unsigned char ctx_live[MAXH];        /* context handle = &ctx_live[i] */
static struct { hnd ctx; u32 share, proto, gen; int reader; } cards[MAXH]; /* handle = &cards[i] */

static int load_readers(void) {
    const char *s = getenv("WINSCARD_READERS");
    nreaders = 0;
    while (s && *s && nreaders < MAXR) {
        const char *e = strchr(s, ';');
        size_t n = e ? (size_t)(e - s) : strlen(s);
        const char *p = s;
        while (n && isspace((unsigned char)*p)) p++, n--;
        while (n && isspace((unsigned char)p[n - 1])) n--;
        if (n && n < sizeof names[0]) { memcpy(names[nreaders], p, n); names[nreaders++][n] = 0; }
        if (!e) break;
        s = e + 1;
    }
    return nreaders;
}

static char seen[MAXR][256];                /* every reader named so far: the field state is by name */
static int nseen;

static int find_reader(const char *name) {  /* index of the reader's field state, -1 = not listed */
    int listed = 0;
    for (int i = load_readers() - 1; i >= 0; i--) if (!strcmp(names[i], name)) listed = 1;
    if (!listed) return -1;
    for (int i = 0; i < nseen; i++) if (!strcmp(seen[i], name)) return i;
    if (nseen == MAXR) return -1;
    strcpy(seen[nseen], name);
    return nseen++;
}

static int card_uid(unsigned char uid[16]) {   /* length of the UID, 0 = no card */
    const char *s = getenv("WINSCARD_CARD_UID");
    int n = 0, hi = -1;
    for (; s && *s; s++) {
        if (isspace((unsigned char)*s) || *s == ':' || *s == '-') continue;
        if (!isxdigit((unsigned char)*s) || n == 16) return 0;
        int v = isdigit((unsigned char)*s) ? *s - '0' : tolower((unsigned char)*s) - 'a' + 10;
        if (hi < 0) hi = v; else { uid[n++] = (unsigned char)(hi << 4 | v); hi = -1; }
    }
    return hi < 0 ? n : 0;
}

static int ctx_ok(hnd c) { hnd i = c - (hnd)ctx_live; return i < MAXH && ctx_live[i]; }
static int card_slot(hnd h) {
    hnd i = (h - (hnd)cards) / sizeof cards[0];
    return i < MAXH && h == (hnd)&cards[i] && cards[i].ctx ? (int)i : -1;
}

/* Is the card reachable through handle k? Fills uid/len. */
static u32 card_state(int k, unsigned char uid[16], u32 *len) {
    int r = cards[k].reader;
    *len = (u32)card_uid(uid);
    if (*len && !field_off[r] && (cards[k].share == SHARE_DIRECT || cards[k].gen == field_gen[r]))
        return 0;
    return cards[k].share == SHARE_DIRECT ? E_NO_SMARTCARD : W_REMOVED_CARD;
}

/* Copies n bytes out under the Windows length rules (*plen in: capacity, out: length). */
static u32 put(void *dst, u32 *plen, const void *src, u32 n) {
    if (!plen) return E_INVALID_PARAMETER;
    if (dst && *plen == 0xFFFFFFFFu) return E_UNSUPPORTED_FEATURE; /* SCARD_AUTOALLOCATE */
    if (dst && *plen < n) { *plen = n; return E_INSUFFICIENT_BUFFER; }
    if (dst) memcpy(dst, src, n);
    *plen = n;
    return 0;
}

#define LOCKED(...) do { pthread_mutex_lock(&mu); __VA_ARGS__; pthread_mutex_unlock(&mu); } while (0)

u32 SCardEstablishContext(u32 scope, const void *r1, const void *r2, hnd *ph) {
    u32 rc = E_NO_MEMORY;
    (void)r1; (void)r2;
    if (scope > 2) return E_INVALID_VALUE;
    if (!ph) return E_INVALID_PARAMETER;
    LOCKED(for (int i = 0; i < MAXH; i++) if (!ctx_live[i]) { ctx_live[i] = 1; *ph = (hnd)&ctx_live[i]; rc = 0; break; });
    return rc;
}

u32 SCardReleaseContext(hnd ctx) {
    u32 rc = E_INVALID_HANDLE;
    LOCKED(if (ctx_ok(ctx)) {
        ctx_live[ctx - (hnd)ctx_live] = 0;
        for (int i = 0; i < MAXH; i++) if (cards[i].ctx == ctx) cards[i].ctx = 0;
        rc = 0;
    });
    return rc;
}

u32 SCardIsValidContext(hnd ctx) {
    u32 rc;
    LOCKED(rc = ctx_ok(ctx) ? 0 : E_INVALID_HANDLE);
    return rc;
}

u32 SCardListReaders(hnd ctx, const char *groups, char *buf, u32 *pcch) {
    char list[MAXR * 256 + 1];
    u32 rc, n = 0;
    (void)groups;
    LOCKED(
        if (ctx && !ctx_ok(ctx)) rc = E_INVALID_HANDLE;
        else if (!load_readers()) rc = E_NO_READERS;
        else {
            for (int i = 0; i < nreaders; i++) { strcpy(list + n, names[i]); n += (u32)strlen(names[i]) + 1; }
            list[n++] = 0;
            rc = put(buf, pcch, list, n);
        });
    return rc;
}

u32 SCardConnect(hnd ctx, const char *reader, u32 share, u32 pref, hnd *ph, u32 *pproto) {
    unsigned char uid[16];
    u32 rc = E_NO_MEMORY;
    int r;
    LOCKED(
        int present = 0;
        if (!ctx_ok(ctx)) rc = E_INVALID_HANDLE;
        else if (!reader || !ph || !pproto) rc = E_INVALID_PARAMETER;
        else if ((r = find_reader(reader)) < 0) rc = E_UNKNOWN_READER;
        else if (share < 1 || share > 3) rc = E_INVALID_VALUE;
        else if (!(present = card_uid(uid) && !field_off[r]) && share != SHARE_DIRECT) rc = E_NO_SMARTCARD;
        else if (share != SHARE_DIRECT && !(pref & PROTO_T1)) rc = E_PROTO_MISMATCH; /* PICC: T=1 only */
        else for (int i = 0; i < MAXH; i++) if (!cards[i].ctx) {
            cards[i].ctx = ctx; cards[i].share = share; cards[i].reader = r; cards[i].gen = field_gen[r];
            cards[i].proto = present && (pref & PROTO_T1) ? PROTO_T1 : 0;
            *ph = (hnd)&cards[i]; *pproto = cards[i].proto; rc = 0;
            break;
        });
    return rc;
}

u32 SCardDisconnect(hnd h, u32 disposition) {
    u32 rc = E_INVALID_HANDLE;
    int k;
    LOCKED(if ((k = card_slot(h)) >= 0) {
        if (disposition > 3) rc = E_INVALID_VALUE; else { cards[k].ctx = 0; rc = 0; }
    });
    return rc;
}

u32 SCardBeginTransaction(hnd h) {
    u32 rc;
    LOCKED(rc = card_slot(h) >= 0 ? 0 : E_INVALID_HANDLE);
    return rc;
}

u32 SCardGetAttrib(hnd h, u32 attr, unsigned char *buf, u32 *plen) {
    unsigned char uid[16], atr[20] = { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00,
                                       0x03, 0x06, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    u32 rc, len;
    int k;
    LOCKED(
        if ((k = card_slot(h)) < 0) rc = E_INVALID_HANDLE;
        else if (attr != ATTR_ATR) rc = E_UNSUPPORTED_FEATURE;
        else if (!(rc = card_state(k, uid, &len))) {
            atr[14] = len == 4 ? 0x01 : len == 7 ? 0x03 : 0x00;   /* PC/SC card name */
            for (int i = 1; i < 19; i++) atr[19] ^= atr[i];       /* TCK */
            rc = put(buf, plen, atr, sizeof atr);
        });
    return rc;
}

u32 SCardTransmit(hnd h, const u32 *send_pci, const unsigned char *cmd, u32 n, void *recv_pci,
                  unsigned char *out, u32 *plen) {
    unsigned char uid[16], resp[18] = { 0x6D, 0x00 };
    u32 rc, len, m = 2;
    int k;
    (void)recv_pci;
    LOCKED(
        if ((k = card_slot(h)) < 0) rc = E_INVALID_HANDLE;
        else if (!cmd || !plen || n < 4) rc = E_INVALID_PARAMETER;
        else if ((rc = card_state(k, uid, &len))) ;
        else if (!cards[k].proto || (send_pci && send_pci[0] != cards[k].proto)) rc = E_PROTO_MISMATCH;
        else {
            if (cmd[0] == 0xFF && cmd[1] == 0xCA && cmd[2] == 0 && cmd[3] == 0 && n <= 5) {
                u32 le = n == 5 ? cmd[4] : 0;
                if (le && le < len) { resp[0] = 0x6C; resp[1] = (unsigned char)len; }
                else { memcpy(resp, uid, len); resp[len] = 0x90; resp[len + 1] = 0; m = len + 2; }
            }
            rc = put(out, plen, resp, m);
        });
    return rc;
}

u32 SCardControl(hnd h, u32 code, const unsigned char *in, u32 n, unsigned char *out, u32 cap, u32 *ret) {
    static const unsigned char ok[2] = { 0x90, 0x00 }, bad[2] = { 0x6D, 0x00 };
    u32 rc;
    int k;
    LOCKED(
        if ((k = card_slot(h)) < 0) rc = E_INVALID_HANDLE;
        else if (code != IOCTL_ESCAPE) rc = E_UNSUPPORTED_FEATURE;
        else if ((!in && n) || !ret) rc = E_INVALID_PARAMETER;
        else if (!out || cap < 2) { *ret = 2; rc = E_INSUFFICIENT_BUFFER; }
        else {
            int r = cards[k].reader;
            memcpy(out, ok, 2);
            if (n == 4 && in[0] == 0xFF && in[1] == 0x68 && in[2] == 0x02 && in[3] <= 1) {
                if (in[3] && !field_off[r]) field_gen[r]++;
                field_off[r] = in[3];
                fprintf(stderr, "winscard: RF field %s (%s)\n", in[3] ? "off" : "on", seen[r]);
            } else memcpy(out, bad, 2);
            *ret = 2;
            rc = 0;
        });
    return rc;
}
