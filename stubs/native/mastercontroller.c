/* Stand-in for the game's native analysis library "mastercontroller": decodes a song with libsndfile,
   writes song.ogg (Vorbis), the volume/low/high curves, four band level files from the song's own
   onsets and energy, and a fingerprint file computed from the audio. */
#define _GNU_SOURCE
#include <sndfile.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <math.h>
#include <locale.h>
#include <uchar.h>
#include <sys/stat.h>
#include <unistd.h>

#define STR 1028
typedef struct {
	char16_t *inputFilename, *targetDirectory, *pathToTools;
	char16_t fingerprintFile[STR], oggFile[STR], gameData[STR], artist_tag[STR], title_tag[STR], album_tag[STR], genre_tag[STR];
	uint32_t songDuration_milliseconds, progressStatus, returnStatus;
} FILEIO;
_Static_assert(sizeof(FILEIO) == 14432, "FILEIO must match the managed layout");

enum { DO_FP = 1, DO_OGG = 2, DO_GAME = 4 };
static volatile int cancelled;
static uint32_t crcTable[256];

__attribute__((constructor)) static void makeTable(void) {
	for (uint32_t i = 0; i < 256; i++) {
		uint32_t c = i;
		for (int k = 0; k < 8; k++) c = c & 1 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
		crcTable[i] = c;
	}
}

/* UTF-16 path to UTF-8; drops a leading \\?\ and, for folders, trailing separators. */
static char *path8(const char16_t *s, int isDir) {
	size_t n = 0;
	while (s && s[n]) n++;
	char *o = malloc(n * 3 + 2), *p = o;
	size_t i = (n >= 4 && s[0] == '\\' && s[1] == '\\' && s[2] == '?' && s[3] == '\\') ? 4 : 0;
	for (; i < n; i++) {
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
		if (c < 0x80) *p++ = c;
		else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 63); }
		else if (c < 0x10000) { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
		else { *p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 63); *p++ = 0x80 | (c >> 6 & 63); *p++ = 0x80 | (c & 63); }
	}
	while (isDir && p > o + 1 && (p[-1] == '\\' || p[-1] == '/')) p--;
	*p = 0;
	return o;
}

/* UTF-8 (Latin-1 where not valid UTF-8) into a fixed UTF-16 field. */
static void put16(char16_t *d, const char *s) {
	const unsigned char *p = (const unsigned char *)(s ? s : "");
	size_t k = 0;
	while (*p && k < STR - 2) {
		uint32_t c = *p;
		int extra = c >= 0xF0 && c < 0xF8 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0, ok = extra > 0;
		for (int j = 1; ok && j <= extra; j++) ok = (p[j] & 0xC0) == 0x80;
		if (ok) {
			c &= 0x3F >> extra;
			for (int j = 1; j <= extra; j++) c = c << 6 | (p[j] & 63);
			p += extra + 1;
		} else p++;
		if (c >= 0x10000) { d[k++] = 0xD800 + ((c - 0x10000) >> 10); d[k++] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
		else d[k++] = c;
	}
	d[k] = 0;
}

uint32_t getCRC(const char16_t *path) {
	char *p = path8(path, 0);
	FILE *f = fopen(p, "rb");
	free(p);
	if (!f) return 0;
	uint32_t c = 0xFFFFFFFFu;
	unsigned char buf[65536];
	size_t n;
	while ((n = fread(buf, 1, sizeof buf, f)) > 0)
		for (size_t i = 0; i < n; i++) c = crcTable[(c ^ buf[i]) & 255] ^ (c >> 8);
	fclose(f);
	return c ^ 0xFFFFFFFFu;
}

void init(void) { cancelled = 0; }
void cancel(void) { cancelled = 1; }

/* Per 0.01 s window: RMS of the whole mix and of the low (<200 Hz), mid and high (>2 kHz) bands. */
typedef struct { float *v[4]; size_t n, cap; } Feat;
typedef struct { int t; float strength, centre; } Onset;

static void push(Feat *f, const double *sum, long cnt) {
	if (f->n == f->cap) {
		f->cap = f->cap ? f->cap * 2 : 4096;
		for (int b = 0; b < 4; b++) f->v[b] = realloc(f->v[b], f->cap * sizeof(float));
	}
	for (int b = 0; b < 4; b++) f->v[b][f->n] = (float)sqrt(sum[b] / cnt);
	f->n++;
}

static float comp(float x) { return logf(1 + 100 * x); }

static int byStrength(const void *a, const void *b) { float d = ((const Onset *)b)->strength - ((const Onset *)a)->strength; return (d > 0) - (d < 0); }
static int byTime(const void *a, const void *b) { return ((const Onset *)a)->t - ((const Onset *)b)->t; }
static int byCentre(const void *a, const void *b) {
	const Onset *x = *(Onset *const *)a, *y = *(Onset *const *)b;
	return x->centre < y->centre ? -1 : x->centre > y->centre ? 1 : x->t - y->t;
}

/* Onsets: rise of log-compressed band energy (40 ms windows, 10 ms hop) above an adaptive threshold. */
static float bandAt(const Feat *f, int b, int t) {
	double e = 0;
	for (int k = t - 2; k <= t + 1; k++) if (k >= 0 && k < (int)f->n) e += f->v[b][k] * f->v[b][k];
	return comp((float)sqrt(e / 4));
}

static float rise(const Feat *f, int b, int t) { float d = bandAt(f, b, t) - bandAt(f, b, t - 2); return d > 0 ? d : 0; }

static Onset *findOnsets(const Feat *f, float *nov, int *count) {
	int n = (int)f->n, m = 0, W = 25;
	float gmean = 0;
	for (int t = 0; t < n; t++) { nov[t] = rise(f, 1, t) + rise(f, 2, t) + rise(f, 3, t); gmean += nov[t] / n; }
	Onset *o = malloc(sizeof(Onset) * (n / 4 + 1));
	for (int t = 0; t < n; t++) {
		double loc = 0; int c = 0;
		for (int k = t - W; k <= t + W; k++) if (k >= 0 && k < n) { loc += nov[k]; c++; }
		float thr = 1.5f * (float)(loc / c) + 0.3f * gmean + 0.02f;
		int peak = nov[t] > thr;
		for (int k = 1; peak && k <= 4; k++) peak = (t - k < 0 || nov[t] >= nov[t - k]) && (t + k >= n || nov[t] > nov[t + k]);
		if (!peak) continue;
		float d[4] = { 0, rise(f, 1, t), rise(f, 2, t), rise(f, 3, t) };
		o[m++] = (Onset){ t, nov[t] - thr, (d[2] + 2 * d[3]) / (d[1] + d[2] + d[3] + 1e-9f) };
	}
	*count = m;
	return o;
}

/* Tempo from the comb of the novelty curve (60-200 BPM, leaning to 120), then a least-squares fit
   of the beats to the nearest novelty peaks. */
static float near(const float *nov, int n, double t, float side) {
	int k = (int)(t + 0.5);
	float v = nov[k < n ? k : n - 1];
	if (k > 0 && side * nov[k - 1] > v) v = side * nov[k - 1];
	if (k + 1 < n && side * nov[k + 1] > v) v = side * nov[k + 1];
	return v;
}

static void findBeats(const float *nov, int n, double *period, double *phase) {
	double best = 0;
	int seg = n < 2000 ? n : 2000;
	*period = 50; *phase = 0;
	for (int L = 30; L <= 100 && L < n - 1; L++) {
		double s = 0, w = exp(-pow(log2(L / 50.0), 2));
		for (int t = 0; t + L < n; t++) s += nov[t] * near(nov, n, t + L, 1);
		if (s / (n - L) * w > best) { best = s / (n - L) * w; *period = L; }
	}
	best = -1;
	for (int ph = 0; ph < (int)*period; ph++) {
		double s = 0;
		for (double t = ph; t < seg; t += *period) s += near(nov, n, t, 0.5f);
		if (s > best) { best = s; *phase = ph; }
	}
	for (int lim = seg; !cancelled; lim = lim * 4 < n ? lim * 4 : n) {
		double sk = 0, st = 0, skk = 0, skt = 0, c = 0;
		for (int k = 0; *phase + k * *period < lim; k++) {
			int t0 = (int)(*phase + k * *period + 0.5), bt = -1;
			float bv = 0;
			for (int t = t0 - 2; t <= t0 + 2; t++) if (t >= 0 && t < n && nov[t] > bv) { bv = nov[t]; bt = t; }
			if (bt >= 0) { sk += k; st += bt; skk += (double)k * k; skt += (double)k * bt; c++; }
		}
		double den = c * skk - sk * sk, b = den > 0 ? (c * skt - sk * st) / den : 0;
		if (c < 4 || b < 25 || b > 110) break;
		*period = b; *phase = (st - b * sk) / c;
		while (*phase >= *period) *phase -= *period;
		while (*phase < 0) *phase += *period;
		if (*phase > *period - 1) *phase -= *period;
		if (lim == n) break;
	}
}

static const char *NAMES[4] = { "easy", "medium", "hard", "expert" };

static int writeLevel(const char *dir, int lvl, const Feat *f, Onset *cand, int nc, const double *beats, int nb, float loud) {
	static const float gap[4] = { 0.6f, 0.35f, 0.2f, 0.11f }, chordFrac[4] = { 0, 0, 0.1f, 0.25f }, minSus[4] = { 0.5f, 0.45f, 0.4f, 0.35f };
	int n = (int)f->n, lanes = lvl ? 4 : 3, g = (int)(gap[lvl] * 100), m = 0;
	Onset *sel = malloc(sizeof(Onset) * (nc + 1));
	char *used = calloc(n + 1, 1);
	for (int i = 0; i < nc; i++) {
		int ok = 1;
		for (int k = cand[i].t - g + 1; ok && k < cand[i].t + g; k++) ok = k < 0 || k >= n || !used[k];
		if (ok) { used[cand[i].t] = 1; sel[m++] = cand[i]; }
	}
	if (!m) { /* no onset at all: one note at the loudest moment */
		int best = 0;
		for (int t = 0; t < n; t++) if (f->v[0][t] > f->v[0][best]) best = t;
		sel[m++] = (Onset){ best, 1, 1 };
	}
	int chords = (int)(m * chordFrac[lvl]); /* sel is strongest-first here */
	int *bins = calloc(m, sizeof(int));
	Onset **ord = malloc(sizeof(Onset *) * m);
	for (int i = 0; i < m; i++) ord[i] = &sel[i];
	qsort(ord, m, sizeof *ord, byCentre);
	for (int r = 0; r < m; r++) {
		int i = (int)(ord[r] - sel), lane = r * lanes / m;
		bins[i] = 1 << lane;
		if (i < chords) bins[i] |= 1 << (lane < 3 ? lane + 1 : lane - 1);
	}
	/* sort by time, carrying bins along */
	for (int i = 0; i < m; i++) sel[i].strength = (float)bins[i] + 0.5f;
	qsort(sel, m, sizeof *sel, byTime);
	char path[4200];
	snprintf(path, sizeof path, "%s/band_%s.xml", dir, NAMES[lvl]);
	FILE *o = fopen(path, "w");
	free(used); free(bins); free(ord);
	if (!o) { free(sel); return 0; }
	fprintf(o, "<songData><trackLoudness>%.2f</trackLoudness><eventTimes>", loud);
	for (int i = 0; i < m; i++) fprintf(o, i ? " %.2f" : "%.2f", sel[i].t * 0.01);
	fputs("</eventTimes><eventBins>", o);
	for (int i = 0; i < m; i++) fprintf(o, i ? " %d" : "%d", (int)sel[i].strength);
	fputs("</eventBins><eventSustains>", o);
	for (int i = 0; i < m; i++) {
		int t = sel[i].t, end = i + 1 < m ? sel[i + 1].t - 15 : n, k = t;
		float p = 0;
		for (k = t; k < t + 4 && k < n; k++) if (f->v[0][k] > p) p = f->v[0][k];
		while (p > 1e-4f && k < end && f->v[0][k] >= 0.6f * p) k++;
		float d = (k - t) * 0.01f;
		fprintf(o, i ? " %.2f" : "%.2f", d >= minSus[lvl] ? d : 0.0);
	}
	fputs("</eventSustains><eventPowers>", o);
	/* mix power: the loudest note of every 10 s stretch that holds at least three notes */
	for (int i = 0, j; i < m; i = j) {
		int best = i;
		for (j = i; j < m && sel[j].t / 1000 == sel[i].t / 1000; j++) if (f->v[0][sel[j].t] > f->v[0][sel[best].t]) best = j;
		for (int k = i; k < j; k++) fprintf(o, k ? " %d" : "%d", k == best && j - i >= 3);
	}
	fputs("</eventPowers><beats>", o);
	for (int i = 0; i < nb; i++) fprintf(o, i ? " %.3f" : "%.3f", beats[i]);
	fputs("</beats><sectionTimes>0", o);
	for (int i = 32; i < nb; i += 32) fprintf(o, " %.3f", beats[i]);
	fputs("</sectionTimes></songData>", o);
	free(sel);
	return fclose(o) == 0;
}

static int writeCurve(const char *dir, const char *name, const float *v, size_t n, float scale) {
	char path[4200];
	snprintf(path, sizeof path, "%s/%s.curve", dir, name);
	FILE *o = fopen(path, "w");
	if (!o) return 0;
	for (size_t i = 0; i < n; i++) { float x = v[i] * scale; fprintf(o, i ? " %.4f" : "%.4f", x > 1 ? 1.0f : x); }
	return fclose(o) == 0;
}

static int writeFingerprint(const char *path, const char *input, const Feat *f) {
	FILE *o = fopen(path, "wb");
	if (!o) return 0;
	const char *base = strrchr(input, '/');
	char url[3200] = "file:///";
	size_t u = strlen(url);
	for (const unsigned char *p = (const unsigned char *)(base ? base + 1 : input); *p && u < sizeof url - 4; p++)
		u += isalnum(*p) || strchr("-._~", *p) ? (size_t)sprintf(url + u, "%c", *p) : (size_t)sprintf(url + u, "%%%02X", *p);
	int32_t len = (int32_t)u; /* little-endian hosts only */
	fwrite(&len, 4, 1, o);
	fwrite(url, 1, u, o);
	/* one byte per 0.1 s: loudness in 5 bits, rise of low/mid/high band energy in 3 bits */
	float prev[4] = { 0 };
	for (size_t s = 0; s < f->n; s += 10) {
		float e[4] = { 0 };
		for (size_t t = s; t < s + 10 && t < f->n; t++) for (int b = 0; b < 4; b++) e[b] += f->v[b][t];
		int q = (int)(20 * log10f(e[0] / 10 + 1e-6f) / 3 + 32);
		unsigned char c = (unsigned char)((q < 0 ? 0 : q > 31 ? 31 : q) << 3 | (e[1] > prev[1]) | (e[2] > prev[2]) << 1 | (e[3] > prev[3]) << 2);
		fputc(c, o);
		memcpy(prev, e, sizeof e);
	}
	return fclose(o) == 0;
}

static int run(FILEIO *io, int what) {
	char16_t *outs[7] = { io->fingerprintFile, io->oggFile, io->gameData, io->artist_tag, io->title_tag, io->album_tag, io->genre_tag };
	for (int i = 0; i < 7; i++) outs[i][0] = 0;
	io->songDuration_milliseconds = io->progressStatus = 0;
	io->returnStatus = 2;
	cancelled = 0;
	locale_t cloc = newlocale(LC_ALL_MASK, "C", (locale_t)0), oldloc = uselocale(cloc);
	char *in = path8(io->inputFilename, 0), *dir = path8(io->targetDirectory, 1);
	char ogg[4200], fp[4200], sd[4200];
	snprintf(ogg, sizeof ogg, "%s/song.ogg", dir);
	snprintf(fp, sizeof fp, "%s/song.fp", dir);
	snprintf(sd, sizeof sd, "%s/song", dir);
	SF_INFO si = { 0 }, so = { 0 };
	SNDFILE *sf = sf_open(in, SFM_READ, &si), *out = NULL;
	Feat f = { 0 };
	float *nov = NULL;
	Onset *cand = NULL;
	int ok = 0, ch = si.channels, oc = ch > 2 ? 2 : ch;
	if (!sf || ch < 1 || si.samplerate < 1) goto done;
	static const int tags[4] = { SF_STR_ARTIST, SF_STR_TITLE, SF_STR_ALBUM, SF_STR_GENRE };
	if (what & DO_OGG) {
		so = (SF_INFO){ .samplerate = si.samplerate, .channels = oc, .format = SF_FORMAT_OGG | SF_FORMAT_VORBIS };
		if (!(out = sf_open(ogg, SFM_WRITE, &so))) goto done;
		double q = 0.5;
		sf_command(out, SFC_SET_VBR_ENCODING_QUALITY, &q, sizeof q);
		for (int i = 0; i < 4; i++) if (sf_get_string(sf, tags[i])) sf_set_string(out, tags[i], sf_get_string(sf, tags[i]));
	}
	double a1 = 1 - exp(-2 * M_PI * 200.0 / si.samplerate), a2 = 1 - exp(-2 * M_PI * 2000.0 / si.samplerate), lp1 = 0, lp2 = 0, sum[4] = { 0 };
	long long total = 0;
	long cnt = 0, nextEnd = si.samplerate / 100;
	enum { BLK = 4096 };
	float *buf = malloc(sizeof(float) * BLK * ch), *ob = malloc(sizeof(float) * BLK * oc);
	sf_count_t got;
	while ((got = sf_readf_float(sf, buf, BLK)) > 0 && !cancelled) {
		for (sf_count_t i = 0; i < got; i++) {
			double x = 0;
			for (int c = 0; c < ch; c++) x += buf[i * ch + c];
			x /= ch;
			for (int c = 0; c < oc; c++) ob[i * oc + c] = buf[i * ch + c];
			lp1 += a1 * (x - lp1); lp2 += a2 * (x - lp2);
			double band[4] = { x, lp1, lp2 - lp1, x - lp2 };
			for (int b = 0; b < 4; b++) sum[b] += band[b] * band[b];
			cnt++; total++;
			if (total >= nextEnd) {
				push(&f, sum, cnt);
				memset(sum, 0, sizeof sum); cnt = 0;
				nextEnd = (long)((f.n + 1) * (long long)si.samplerate / 100);
			}
		}
		if (out && sf_writef_float(out, ob, got) != got) { free(buf); free(ob); goto done; }
	}
	free(buf); free(ob);
	if (cnt) push(&f, sum, cnt);
	if (cancelled || total == 0) goto done;
	io->songDuration_milliseconds = (uint32_t)(total * 1000 / si.samplerate);
	io->progressStatus |= 1;
	if (out) {
		if (sf_close(out)) { out = NULL; goto done; }
		out = NULL;
		put16(io->oggFile, "song.ogg");
		io->progressStatus |= 4;
	}
	for (int i = 0; i < 4; i++) put16(outs[3 + i], sf_get_string(sf, tags[i]));
	if (what & DO_FP) {
		if (!writeFingerprint(fp, in, &f)) goto done;
		put16(io->fingerprintFile, "song.fp");
		io->progressStatus |= 2;
	}
	if (cancelled) goto done;
	if (what & DO_GAME) {
		int n = (int)f.n, nc;
		float vmax = 0, bmax[4] = { 0 };
		for (int t = 0; t < n; t++) for (int b = 0; b < 4; b++) if (f.v[b][t] > bmax[b]) bmax[b] = f.v[b][t];
		vmax = bmax[0] * (float)M_SQRT2;
		float loud = vmax > 1e-5f ? 20 * log10f(vmax > 1 ? 1 : vmax) : -100;
		nov = malloc(sizeof(float) * n);
		cand = findOnsets(&f, nov, &nc);
		double period, phase;
		findBeats(nov, n, &period, &phase);
		if (cancelled) goto done;
		int nb = 0;
		double *beats = malloc(sizeof(double) * (size_t)(n / period + 2));
		for (double t = phase; t < n; t += period) beats[nb++] = t > 0 ? t * 0.01 : 0;
		qsort(cand, nc, sizeof *cand, byStrength);
		io->progressStatus |= 8;
		ok = mkdir(sd, 0777) == 0 || access(sd, W_OK) == 0;
		ok = ok && writeCurve(sd, "volume", f.v[0], f.n, (float)M_SQRT2);
		ok = ok && writeCurve(sd, "low", f.v[1], f.n, bmax[1] > 0 ? vmax / bmax[1] : 0);
		ok = ok && writeCurve(sd, "high", f.v[3], f.n, bmax[3] > 0 ? vmax / bmax[3] : 0);
		for (int l = 0; ok && l < 4 && !cancelled; l++) ok = writeLevel(sd, l, &f, cand, nc, beats, nb, loud);
		free(beats);
		if (!ok || cancelled) { ok = 0; goto done; }
		put16(io->gameData, "song");
		io->progressStatus |= 16;
	}
	ok = 1;
done:
	if (out) sf_close(out);
	if (sf) sf_close(sf);
	if (!ok || cancelled) { /* leave nothing half made */
		char p[4300];
		unlink(ogg); unlink(fp);
		for (int l = 0; l < 4; l++) { snprintf(p, sizeof p, "%s/band_%s.xml", sd, NAMES[l]); unlink(p); }
		const char *cv[3] = { "volume", "low", "high" };
		for (int i = 0; i < 3; i++) { snprintf(p, sizeof p, "%s/%s.curve", sd, cv[i]); unlink(p); }
		rmdir(sd);
		for (int i = 0; i < 3; i++) outs[i][0] = 0;
		io->returnStatus = cancelled ? 1 : 2;
	} else io->returnStatus = 0;
	for (int b = 0; b < 4; b++) free(f.v[b]);
	free(nov); free(cand); free(in); free(dir);
	uselocale(oldloc); freelocale(cloc);
	return io->returnStatus == 0;
}

int transcodeAndAnalyze(FILEIO *io) { return run(io, DO_FP | DO_OGG | DO_GAME); }
int fingerprint(FILEIO *io) { return run(io, DO_FP); }
int transcode(FILEIO *io) { return run(io, DO_OGG); }
